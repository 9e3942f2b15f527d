/*
 * Serializable holder with three public slots: a duplicates object and ArrayLists for image data
 * objects and styles.
 */
namespace Belvefen.Drawing.Design {
    using System;
    using System.Collections;

    /// <exclude/>
    [Serializable]
    public class ClipboardData {
        //  Fields

        public object Duplicates;

        public ArrayList ImageDataObjects;

        public ArrayList Styles;

        //  Methods

        public ClipboardData() {}
    }
}
