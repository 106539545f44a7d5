// Stand-in for the Nevron chart library (commercial, not served): the document object model's
// nodes, services and value formatter.
using System;
using System.Collections.Generic;

// The WPF host control (NevronChartWpf) overrides the view's and render surface's internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("NevronChartWpf")]

namespace Nevron.Dom
{
    /// <summary>
    /// Nodes, services and the formatter only hold what is set, and the service manager returns the
    /// first added service of the asked type.
    /// </summary>
    public class NNode
    {
        public NNode ParentNode { get; set; }
        public void UpdateReferences(INReferenceProvider provider) { }
        public void CreateNonSerializedObjects() { }
    }

    public interface INService
    {
    }

    public class NService : INService
    {
    }

    public interface INServiceProvider
    {
        INService GetServiceOfType(Type serviceType);
    }

    public interface INReferenceProvider
    {
        object ProvideReference(Type referenceType);
    }

    public class NServiceManager
    {
        private readonly List<NService> _services = new List<NService>();
        public void AddService(NService service) { _services.Add(service); }
        public INService GetServiceOfType(Type serviceType) { return _services.Find(s => serviceType.IsInstanceOfType(s)); }
        public void UpdateReferences(INReferenceProvider provider) { }
        public void CreateNonSerializedObjects() { }
    }

    public class NNumericValueFormatter
    {
        public NNumericValueFormatter(string format) { Format = format; }
        public string Format { get; set; }
    }
}

namespace Nevron.Globalization
{
    public class NLocalizationManager
    {
        public static readonly NLocalizationManager Instance = new NLocalizationManager();
        /// <summary>
        /// Returns the text unchanged; no translation table is kept.
        /// </summary>
        public string Translate(string text, string context) { return text; }
    }
}

namespace Nevron.Presentation
{
    public class NPresentationLoadAssemblyType
    {
    }
}

namespace Nevron
{
    public class NSystemLoadAssemblyType
    {
    }
}
