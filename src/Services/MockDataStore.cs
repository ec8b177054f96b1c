/*
 * Declares an empty public class with no members or behavior.
 */
namespace LordaTro.Services
{
    public class MockDataStore
    {
    }
}
