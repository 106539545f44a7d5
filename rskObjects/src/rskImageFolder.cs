/*
 * Defines a creatable object named from the localized "Images" text. It cannot be deleted, sits
 * under an IImageManager and carries a plain FolderPath string.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskImageFolder : CObject, IImageFolder {
        #region override

        public override void initialize() {
            base.initialize();

            // Marks the folder as not deletable right after base setup has run.
            setCanBeDeleted(false);
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("Images");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IImageManager>();
        }

        #endregion override

        #region property

        public string FolderPath { get; set; }

        #endregion property
    }
}
