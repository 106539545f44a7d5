/*
 * Report chart image node that keeps its own copy of image bytes in a MemoryStream, created in
 * initialize and disposed when the node is removed.
 */
using telrara.Buses;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.IO;

namespace rsk.Objects
{
    public class rskReportChartImage : CObject, IReportChartImage
    {
        private MemoryStream _imageStream;
        #region IObject
        public override void initialize()
        {
            base.initialize();
            IsNameIndexEnabled = true;
            _imageStream = new MemoryStream();
        }


        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("ReportChart");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IReportChartManager>();
        }
        #endregion

        public void setImageStream(Stream stream)
        {
            if (stream == null)
            {
                return;
            }
            // Rewinds the input and empties the buffer first, so each call replaces the stored
            // image instead of appending to it. A null stream leaves the previous image in place.
            stream.Position = 0;
            _imageStream.SetLength(0);
            _imageStream.Position = 0;
            stream.CopyTo(_imageStream);
        }

        public Stream getImageStream()
        {
            // Returns the internal stream itself, which is positioned at its end after a copy, so
            // readers need to rewind it.
            return _imageStream;
        }

        public override void beforeRemove(List<IObject> removingObjects)
        {
            base.beforeRemove(removingObjects);
            _imageStream?.Dispose();
        }
    }
}
