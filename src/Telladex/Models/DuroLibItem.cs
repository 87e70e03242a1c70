/*
 * Base item of the library tree, holding an ID, captions, an icon path and an optional disposable
 * view built for it; Dispose releases the view and clears the text fields.
 */
using System;
using Telladex.Core;

namespace Telladex.Models
{
    public class DuroLibItem : IDisposable
    {
        public DuroLibItem(string id, string caption, string iconPath)
        {
            Caption = caption;
            IconPath = iconPath;
            View = null;
            ID = id;
            // Starts at -1 until a view type is assigned.
            ViewType = -1;
        }

        public string ID { get; set; }

        public string Caption { get; set; }

        public string VerboseCaption { get; set; }

        public string IconPath { get; set; }

        public IDisposable View { get; set; }

        public Int32 ViewType { get; set; }

        public int OrderingNumber { get; set; }

        public CookKind Kind { get; set; }

        public override string ToString()
        {
            return string.Format("[DuroLibItem: Caption={0}, VerboseCaption={1}, IconPath={2}]", Caption,
                VerboseCaption, IconPath);
        }

        #region IDisposable Members

        /// <summary>
        /// ID and the numeric fields are kept. View is set to null after disposal, so a second call
        /// does not dispose it again.
        /// </summary>
        public void Dispose()
        {
            Caption = null;
            VerboseCaption = null;
            IconPath = null;

            if (View != null)
            {
                View.Dispose();
                View = null;
            }
        }

        #endregion
    }
}
