/*
 * Keeps lists of LCD4 and LCD5 id strings and an LCD5 index. Clear sets the index to 0 and assigns
 * new empty lists, so any reference kept to an old list still holds its former contents.
 */
namespace evreNia.Contracts.LCD
{
    using System.Collections.Generic;

    public class LCDIDsManager
    {
        public List<string> LCD4IDs = new List<string>();

        public List<string> LCD5IDs = new List<string>();

        public int LCD5IDIndex = 0;

        public void Clear()
        {
            this.LCD5IDIndex = 0;
            this.LCD4IDs = new List<string>();
            this.LCD5IDs = new List<string>();
        }
    }
}
