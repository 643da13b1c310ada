// Stand-in for the event arguments and enums of Syncfusion.Maui.ListView that the app's handlers read.
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.ListView
{
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple,
    }

    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight,
    }

    public enum CachingStrategy
    {
        RecycleTemplate,
        CreateNewTemplate,
    }

    public enum ItemType
    {
        Record,
        GroupHeader,
        Header,
        Footer,
    }

    public enum ScrollState
    {
        Idle,
        Dragging,
        Programmatic,
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object DataItem { get; internal set; }

        public ItemType ItemType { get; internal set; }

        public Point Position { get; internal set; }

        public bool Handled { get; set; }
    }

    public class ItemLongPressEventArgs : EventArgs
    {
        public object DataItem { get; internal set; }

        public ItemType ItemType { get; internal set; }

        public Point Position { get; internal set; }

        public bool Handled { get; set; }
    }

    public class ListViewLoadedEventArgs : EventArgs
    {
    }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollState ScrollState { get; internal set; }
    }
}
