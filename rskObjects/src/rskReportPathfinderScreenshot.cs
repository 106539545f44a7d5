/*
 * Report image that points at a screenshot file on disk, optionally tied to a linked object and a
 * frame time. The SourcePath, LinkedObject and FrameTime setters write through the property system
 * and then to the backing fields, and SourcePath also keeps the resource property's path in step.
 * cloneSelf copies these values with change notification suspended. replaceClonePrototypeLinks
 * then repoints the link to the clone of the linked object in the current scenario, moves
 * floor-screenshot paths into the scenario's screenshot folder and carries the prototype's
 * resource key over. Order is derived from the frame time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    public class rskReportPathfinderScreenshot : CObject, IReportPathfinderScreenshot
    {
		#region Fields

		/// <summary>
		/// Bound by field name to the "SourcePath" property. The setter writes it both through
		/// setPropertyValue and directly.
		/// </summary>
		protected string _sourcePath = string.Empty;
        private IObject _linkedObject;
        private double _frameTime;

        /// <summary>
        /// Backing field for the hidden "Resource" property. Its path is kept equal to SourcePath
        /// by the setter and by replaceClonePrototypeLinks.
        /// </summary>
        protected KeyValuePair<string, string> _resource;

        #endregion
        
        #region Object

        public override void initialize()
        {
            base.initialize();

            IsNameIndexEnabled = true;
            IProperty nameProperty = getProperty("Name");
            if (nameProperty != null)
            {
                nameProperty.WidthEditField = 200;
            }

            CStringProperty pathProperty = new CStringProperty("SourcePath", this, "_sourcePath");
            pathProperty.DisplayName = "Path";
            pathProperty.Category = "01_Source";
            pathProperty.WidthEditField = 250;
            addProperty(pathProperty);

            CLinkProperty linkedObjectProperty = new CLinkProperty("LinkedObject", this, "_linkedObject");
            linkedObjectProperty.Category = "02_LinkedObject";
            linkedObjectProperty.DisplayName = "LinkedObject";
            linkedObjectProperty.isRemoveOwnerWithLinkedObject = true;
            linkedObjectProperty.IsVisible = false;
            addProperty(linkedObjectProperty);

            CDoubleProperty frametimeProperty = new CDoubleProperty("FrameTime", this, "_frameTime");
            frametimeProperty.Category = "02_LinkedObject";
            frametimeProperty.DisplayName = "Time";
            frametimeProperty.IsVisible = false;
            addProperty(frametimeProperty);

            CResourceProperty resourceProperty = new CResourceProperty("Resource", this, "_resource");
            resourceProperty.DisplayName = "Resource";
            resourceProperty.Category = "01_Source";
            resourceProperty.IsVisible = false;
            addProperty(resourceProperty);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("ReportImage");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IReportImageManager>();
        }

        public override object cloneSelf()
        {
            IReportPathfinderScreenshot toReturn = base.cloneSelf() as IReportPathfinderScreenshot;
            // Notification is suspended while the values are copied and turned back on before
            // returning.
            toReturn.IsChangeNotificationEnabled = false;

            // At this point the link still targets the prototype's object.
            // replaceClonePrototypeLinks later swaps it for that object's clone.
            toReturn.LinkedObject = _linkedObject;
            toReturn.FrameTime = _frameTime;
            toReturn.setName(_name);
            toReturn.SourcePath = _sourcePath;

            toReturn.IsChangeNotificationEnabled = true;
            return toReturn;
        }

        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            IScenario currentScenario = getObjectCast<IScenario>();
            if (currentScenario != null)
            {
                // Looks up the scenario child whose ClonePrototypeObject equals the current link,
                // so a link copied from the prototype is redirected to the matching clone.
                _linkedObject = currentScenario.getChildCast<IObject>(obj => obj.ClonePrototypeObject == _linkedObject);

                // Applies only to floor screenshots with a non-blank path in a scenario that has
                // an FDS file name. The file name is kept and the folder is replaced, so
                // dir\shot_12.png becomes the scenario's screenshot folder plus shot_12.png.
                if (!string.IsNullOrWhiteSpace(_sourcePath) && _linkedObject is IPFFloorScreenshot && !string.IsNullOrWhiteSpace(currentScenario.FdsFileName))
                {
                    SourcePath = Path.Combine(PFUtils.GetScreenshotFolder(currentScenario), Path.GetFileName(_sourcePath));
                }
            }

            if (ClonePrototypeObject != null)
            {
                CResourceProperty prototypeResourceProperty = ClonePrototypeObject.getProperty<CResourceProperty>();
                if (prototypeResourceProperty != null)
                {
                    CResourceProperty resourceProperty = getProperty<CResourceProperty>();
                    if (resourceProperty != null)
                    {
                        // Uses SourcePath after any relocation above, so the resource follows the
                        // new folder.
                        resourceProperty.setResourcePath(SourcePath);
                        // If the prototype was itself a clone, its stored prototype key is reused,
                        // so every clone in a chain points at the first key. Otherwise the
                        // prototype's own key is taken.
                        if (string.IsNullOrWhiteSpace(prototypeResourceProperty.ClonePrototypeResourceKey))
                        {
                            resourceProperty.ClonePrototypeResourceKey = prototypeResourceProperty.getResourceKey();
                        }
                        else
                        {
                            resourceProperty.ClonePrototypeResourceKey = prototypeResourceProperty.ClonePrototypeResourceKey;
                        }
                    }
                }
            }
        }
        #endregion

		#region Properties

		public string SourcePath
		{
			get { return _sourcePath; }
			set
			{
				setPropertyValue("SourcePath", value);

                // Keeps the hidden resource property on the same path whenever SourcePath is
                // assigned.
                CResourceProperty resourceProperty = getProperty<CResourceProperty>();
                if (resourceProperty != null)
                {
                    resourceProperty.setResourcePath(value);
                }

                _sourcePath = value;
			}
		}

        public IObject LinkedObject
        {
            get { return _linkedObject; }
            set
            {
                setPropertyValue("LinkedObject", value);
                _linkedObject = value;
            }
        }

        public double FrameTime
        {
            get { return _frameTime; }
            set
            {
                setPropertyValue("FrameTime", value);
                _frameTime = value;
            }
        }

        public int Order
        {
            // Math.Round uses round-half-to-even by default, so a frame time of 12.5 gives 12,
            // 13.5 gives 14 and 12.6 gives 13. Writes to Order are ignored.
            get { return (int)Math.Round(_frameTime); }
            set { }
        }

        public System.Drawing.Image SourceImage
        {
            get
            {
                // Each read loads the file anew. It returns null when SourcePath does not name an
                // existing file.
                if (File.Exists(SourcePath))
                {
                    return System.Drawing.Image.FromFile(SourcePath);
                }
                return null;
            }
        }

		#endregion
    }
}
