using telrara.Objects;

namespace rsk.Objects
{
    // Containers of the model tree and other objects that callers find by type (getChildCast,
    // getObjectsCast, "is") and use through their IObject members only.

    public interface IScenarioManager : IObject, IOrderedObject { }
    public interface ICompositeScenarioManager : IObject { }
    public interface IScenarioReport : IObject { }
    public interface IScenarioRoomManager : IObject { }

    public interface IChartManager : IObject { }
    public interface IEvacuationChartManager : IObject { }
    public interface IOFPChartManager : IObject { }

    public interface IFDSDeviceManager : IObject { }
    public interface IFDSGeometryManager : IObject { }
    public interface IFDSBoundingSurfacesManager : IObject { }
    public interface IFDS3DSurfaceManager : IObject { }
    public interface IFDSSurfaceManager : IObject { }
    public interface IFDSSurfaceGroup : IObject { }

    public interface IImportObjectsManager : IObject, IOrderedObject { }
    public interface IImportFDSObjectManager : IObject { }

    public interface IPFObjectsManager : IObject { }
    public interface IPFDoorManager : IObject { }
    public interface IPFExitManager : IObject { }
    public interface IPFFloorManager : IObject { }
    public interface IPFFloorScreenshotManager : IObject { }
    public interface IPFPeopleManager : IObject { }
    public interface IPFRampManager : IObject { }
    public interface IPFStairManager : IObject { }
    public interface IPFRegionManager : IObject { }
    public interface IPFProfileManager : IObject { }
    public interface IPFBehaviorManager : IObject { }
    public interface IPFNodeManager : IObject { }
    public interface IPFRoomManager : IObject { }

    public interface IPeople : IObject { }
    public interface IPeopleManager : IObject { }
    public interface IPeopleGroupManager : IObject, IOrderedObject { }
    public interface IPeopleDestinationField : IObject { }
    public interface IPossibilityFieldManager : IObject { }
    public interface IFireProtectionDevice : IObject { }
    public interface IImageManager : IObject { }

    public interface IReportManager : IObject { }
    public interface IReportChartManager : IObject { }
    public interface IReportChartManagerEvac : IObject { }
    public interface IReportChartManagerVELBELIA : IObject { }
    public interface IReportExternImageManager : IObject { }
    public interface IReportExternImagesEvac : IObject { }
    public interface IReportExternImagesVELBELIA : IObject { }
    public interface IReportImageManager : IObject, IOrderedObject { }
    public interface IReportImage3DSurfaceManager : IObject { }

    /// <summary>
    /// A drawn bitmap in the report, ordered among the report images.
    /// </summary>
    public interface IDrawingBitmap : IReportImage, IOrderedObject { }

    // Charts that callers pass on as IChart.
    public interface IEvacuationChart : IChart { }
    public interface IEvacuationChartDensityTime : IChart { }
    public interface IOFPChart : IChart { }
}
