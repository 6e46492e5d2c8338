/*
 * Event data for a collection change about to happen: the action and affected element are fixed at
 * construction, and handlers get a settable Cancel flag.
 */
using System;
using System.ComponentModel;

namespace JalraLia.NET.Common.Utils.ObservableContentCollection
{
    public class CollectionChangingEventArgs<T> : EventArgs
    {
        public CollectionChangingEventArgs(CollectionChangeAction action, T element)
        {
            this.Action = action;
            this.Element = element;
            this.Cancel = false;
        }

        public CollectionChangeAction Action { get; private set; }
        public T Element { get; private set; }
        /// <summary>
        /// Starts false from the constructor; it is the only property handlers can set.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
