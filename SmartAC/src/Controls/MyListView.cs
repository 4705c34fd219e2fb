/*
 * A ListView subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace SmartAC.Controls
{
    public class MyListView : ListView
    {
        public MyListView() { }
    }
}
