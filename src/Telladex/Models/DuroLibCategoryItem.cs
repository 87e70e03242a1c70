using Telladex.Core.Utils;

namespace Telladex.Models
{
    /// <summary>
    /// This class represents a Cookmatic Library Category item in the UI.
    /// </summary>
	public class DuroLibCategoryItem : DuroLibItem
    {

		#region Constructor

        /// <summary>
        /// This is the default constructor of the class, which sets up the basis of inherited class.
        /// </summary>
		public DuroLibCategoryItem(string caption, string iconPath) :
			base(string.Empty, caption, iconPath)
		{
        }
        
		#endregion


        #region Override

        /// <summary>
        /// The constructor always gives categories an empty ID, so this text tells them apart by
        /// caption and icon only.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[DuroLibCategoryItem: Caption={0}, VerboseCaption={1}, IconPath={2}]", Caption, VerboseCaption, IconPath);
        }
        
		#endregion
	}
}
