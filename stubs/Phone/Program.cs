// Stand-in for the phone: the program's start. Runs the app on the console (see README for settings).
using System;
using Xamarin.Forms.StandIn;

namespace PhoneStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            Phone phone;
            try { phone = Phone.Start(); }
            catch (Exception e) { Console.WriteLine("The app stopped: " + (e.InnerException ?? e)); return 1; }
            Console.WriteLine("LordaTro on the phone stand-in. Type 'help' for the commands.");
            Console.Write(phone.Screen());
            while (true)
            {
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit") return 0;
                if (line.Trim() == "help") { Console.WriteLine(Phone.Help); continue; }
                if (line.Trim().Length == 0) { Console.Write(phone.Screen()); continue; }
                try { phone.Do(line); }
                catch (AppStoppedException e)
                {
                    Console.WriteLine("The app stopped: " + e.InnerException);
                    return 1;
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Console.Write(phone.Screen());
            }
        }
    }
}
