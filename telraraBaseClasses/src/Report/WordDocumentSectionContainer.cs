/*
 * Pairs an untyped section object with a tag saying which kind of section it is (Other, Scenario,
 * Variant or Room); since Section is typed object, the tag is the only typed hint of its contents.
 */
namespace telrara.Report
{
    public class WordDocumentSectionContainer
    {
        public object Section { get; set; }
        public SectionTypes SectionType { get; set; }

        public WordDocumentSectionContainer(object section, SectionTypes sectionType)
        {
            Section = section;
            SectionType = sectionType;
        }

        public enum SectionTypes
        {
            Other,
            Scenario,
            Variant,
            Room
        }
    }
}
