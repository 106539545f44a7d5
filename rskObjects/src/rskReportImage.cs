/*
 * Defines a creatable report image under an IReportImageManager with name indexing and two
 * properties in "01_Source": a path string and a resource pair. Setting SourcePath reports the
 * change and passes the path to the object's CResourceProperty when one is found. Only then does
 * it store the path. SourceImage always returns null.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskReportImage : CObject, IReportImage {
        #region override

        public override void initialize() {
            base.initialize();

            IsNameIndexEnabled = true;

            {
                CStringProperty p = new CStringProperty(nameof(SourcePath), this, "_sourcePath");
                p.DisplayName = "Path";
                p.Category = "01_Source";
                p.WidthEditField = 200;

                addProperty(p);
            }

            {
                CResourceProperty p = new CResourceProperty("Resource", this, "_resource");
                p.DisplayName = "Resource";
                p.Category = "01_Source";

                addProperty(p);
            }
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("ReportImage");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IReportImageManager>();
        }

        #endregion override

        #region property

        /// <summary>
        /// Starts empty rather than null; the SourcePath property binds to it by name.
        /// </summary>
        protected string _sourcePath = string.Empty;

        /// <summary>
        /// The image is shown from SourcePath; there is no bitmap in memory.
        /// </summary>
        public System.Drawing.Image SourceImage {
            get { return null; }
        }

        public string SourcePath {
            get { return _sourcePath; }
            set {
                setPropertyValue(nameof(SourcePath), value);

                // Looks the resource property up by type so that the resource follows the new
                // path; this step is skipped when no such property is registered.
                CResourceProperty rp = getProperty<CResourceProperty>();

                if (rp != null) {
                    rp.setResourcePath(value);
                }

                _sourcePath = value;

            }
        }

        /// <summary>
        /// The "Resource" property binds to this field by name; no public accessor reads it.
        /// </summary>
        protected KeyValuePair<string, string> _resource;


        #endregion property
    }
}
