// Stand-in for the Nevron chart library (commercial, not served): saving and loading a control's
// state, here as XML whatever format is asked.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Nevron.Serialization
{
    public enum PersistencyFormat { NBin, NXml, NSoap, CNBin, CNXml }

    public interface INSerializationFilter
    {
    }

    public abstract class NControlSerializer
    {
        public Type[] XmlExtraTypes { get; set; } = new Type[0];
        public string LocalizationContextName { get { return GetType().Name; } }

        public abstract bool SaveControlStateToFile();
        public abstract bool LoadControlStateFromFile();
        public abstract void SaveControlStateToFile(string filePath, PersistencyFormat format, INSerializationFilter filter);
        public abstract void LoadControlStateFromFile(string filePath, PersistencyFormat format, INSerializationFilter filter);
        public abstract void SaveControlStateToStream(Stream stream, PersistencyFormat format, INSerializationFilter filter);
        public abstract void LoadControlStateFromStream(Stream stream, PersistencyFormat format, INSerializationFilter filter);

        public void SaveToFile(object state, string filePath, PersistencyFormat format, INSerializationFilter filter)
        {
            using (FileStream stream = File.Create(filePath)) SaveToStream(state, stream, format, filter);
        }
        public object LoadFromFile(Type type, string filePath, PersistencyFormat format, INSerializationFilter filter)
        {
            using (FileStream stream = File.OpenRead(filePath)) return LoadFromStream(type, stream, format, filter);
        }
        public void SaveToStream(object state, Stream stream, PersistencyFormat format, INSerializationFilter filter)
        {
            new XmlSerializer(state.GetType(), XmlExtraTypes).Serialize(stream, state);
        }
        public object LoadFromStream(Type type, Stream stream, PersistencyFormat format, INSerializationFilter filter)
        {
            return new XmlSerializer(type, XmlExtraTypes).Deserialize(stream);
        }
    }
}
