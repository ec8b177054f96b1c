/*
 * Declares an empty public class with no members or behavior.
 */
namespace LordaTro.ViewModels
{
    public class AboutViewModel
    {
    }
}
