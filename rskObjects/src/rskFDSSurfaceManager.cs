/*
 * Manages a non-deletable, creatable object with a hidden list of string pairs registered as the
 * "SliceResources" property. Whether that list is serialized depends on the configuration flag
 * "IsSaveSlicesInProject", with false given as its default. Its parent is looked up as an
 * IImportFDSObjectManager.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSSurfaceManager : telrara.Objects.CObject, IFDSSurfaceManager
    {
        /// <summary>
        /// Defaults to 2 and is not used elsewhere in this class.
        /// </summary>
        public int Order { get; set; } = 2;

        public override void initialize()
        {
            base.initialize();

            setCanBeDeleted(false);
            CResourceListProperty pkSliceResources = new CResourceListProperty("SliceResources", this, "_sliceResources");
            pkSliceResources.Category = "01_Resources";
            pkSliceResources.DisplayName = "SliceResources";
            pkSliceResources.IsVisible = false;
            addProperty(pkSliceResources);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FDSSurfaces");
        }

        /// <summary>
        /// Every CResourceListProperty on this object follows the configuration flag, and all other
        /// properties defer to the base rule.
        /// </summary>
        public override bool isPropertySerializable(IProperty property)
        {
            if (property is CResourceListProperty)
            {
                return ConfigBus.getParameter("IsSaveSlicesInProject", false);
            }

            return base.isPropertySerializable(property);
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.getObject<IImportFDSObjectManager>();
        }

        /// <summary>
        /// Starts empty and is bound by its field name to the SliceResources property.
        /// </summary>
        protected List<KeyValuePair<string, string>> _sliceResources = new List<KeyValuePair<string, string>>();
    }
}
