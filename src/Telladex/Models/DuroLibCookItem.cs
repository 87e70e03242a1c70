using System.Collections.Generic;
using Telladex.Core.Utils;
using Telladex.Models.JSON;

namespace Telladex.Models
{
    /// <summary>
    /// This class represents a Cookmatic Library Cook item in the UI.
    /// </summary>
	public class DuroLibCookItem : DuroLibItem
    {
        #region Fields

        private List <Variant> _jsonVariants;
        private List <DuroLibVariantItem> _variants;

        #endregion

		#region Constructor

        /// <summary>
        /// This is the default constructor of the class, which sets up the basis of inherited class.
        /// </summary>
        /// <param name="id">The Cook Item ID.</param>
		public DuroLibCookItem(string id, string caption, string iconPath, string iconFullPath, List <Variant> variants ) :
			base(id, caption, iconPath)
		{
			IconFullPath = iconFullPath;
            _jsonVariants = variants;
            // Left null so that Variants builds the wrappers on first read rather than in the
            // constructor.
            _variants = null;
        }
        
		#endregion


        #region Properties

        public string IconFullPath { get; set; }

        /// <summary>
        /// Built once from the JSON variants and then cached. Each wrapper gets a reference to this
        /// item. The variants list given to the constructor must not be null when this is first
        /// read.
        /// </summary>
        public List <DuroLibVariantItem> Variants
        {
            get
            {
                if (_variants == null)
                {
                    _variants = new List<DuroLibVariantItem>();
                    foreach (Variant v in _jsonVariants)
                    {
                        _variants.Add(new DuroLibVariantItem(this, v));
                    }
                }

                return _variants;
            }
        }     
        
		#endregion


        #region Override

        public override string ToString()
        {
            return string.Format("[DuroLibCookItem: Caption={0}, VerboseCaption={1}, IconPath={2}]", Caption, VerboseCaption, IconPath);
        }


        /// <summary>
        /// Reading Variants here builds the wrappers first if they were never built, and then
        /// empties the cached list.
        /// </summary>
        public void Dispose()
        {
            IconFullPath = null;

            if (Variants != null)
            {
                Variants.Clear();
            }

            // Runs last, after this class's own state is cleared.
            base.Dispose();
        }
        #endregion
	}
}
