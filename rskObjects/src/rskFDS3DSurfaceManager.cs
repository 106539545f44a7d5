/*
 * Defines a manager that cannot be deleted, takes its name from LocalizerBus and resolves its
 * parent as an IImportFDSObjectManager. It also holds a hidden list of slice resources. initialize
 * registers that list as a property bound to _sliceResources. isPropertySerializable later asks
 * ConfigBus about every CResourceListProperty, so the list is written only when
 * IsSaveSlicesInProject is true, and by default it is not.
 */
using telrara.Buses;
using telrara.Objects;
using System.Collections.Generic;

namespace rsk.Objects
{
    public class rskFDS3DSurfaceManager : CObject, IFDS3DSurfaceManager
    {
        #region PROPERTIES
        /// <summary>
        /// Defaults to 1; the geometry manager sets 3 and the bounding surfaces manager sets 4.
        /// </summary>
        public int Order { get; set; } = 1;
        #endregion

        /// <summary>
        /// Pairs of strings that the SliceResources property reaches through this field's name, so
        /// renaming the field means changing that string as well.
        /// </summary>
        protected List<KeyValuePair<string, string>> _sliceResources = new List<KeyValuePair<string, string>>();

        #region Overrides
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);

            CResourceListProperty resourceListProperty = new CResourceListProperty("SliceResources", this, "_sliceResources");
            resourceListProperty.Category = "01_Resources";
            resourceListProperty.DisplayName = "SliceResources";
            resourceListProperty.IsVisible = false;
            addProperty(resourceListProperty);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FDS3DSurfaces");
        }

        public override bool isPropertySerializable(IProperty property)
        {
            if (property is CResourceListProperty)
            {
                return ConfigBus.getParameter<bool>("IsSaveSlicesInProject", false);
            }
            else
            {
                return base.isPropertySerializable(property);
            }
        }
        #endregion

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IImportFDSObjectManager>();
        }
    }
}
