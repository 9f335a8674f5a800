namespace SELTANIA.RChart
{
    using System.Collections;

    /** Growable list of objects, used for series, hot areas, tips and links.*/
    public class Vector
    {
        private ArrayList items = new ArrayList();

        public int size() { return items.Count; }
        public object elementAt(int i) { return items[i]; }
        public void addElement(object o) { items.Add(o); }
        public void removeAllElements() { items.Clear(); }
    }
}
