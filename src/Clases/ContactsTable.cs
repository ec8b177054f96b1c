/*
 * Empty internal class whose only member is a parameterless constructor.
 */
namespace LordaTro.Clases
{
    class ContactsTable
    {
        public ContactsTable()
        {
        }
    }
}
