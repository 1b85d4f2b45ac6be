/*
 * Subclasses Entry without adding members, so it acts as a plain Entry.
 */
using Xamarin.Forms;
namespace ValdeVio
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {}
    }
}
