/*
 * Data holders for graphics metadata, each starting zeroed or empty. SRGraphicsMetadata is a
 * command record with a tick timestamp and a byte payload plus a separate length field.
 * SRGraphicsSurfaces is a serializable list of rectangles with its own count.
 * SRGraphicsInfoMetadata extends Metadata with encoder settings and timestamps.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SmAudCommon;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;

namespace SmAudCommon
{
    public class SRGraphicsMetadata
    {
        public int Cmd;
        public long SRGraphicsMDTicks;
        public int SRGraphicsMDLen;
        /// <summary>
        /// Nothing here ties SRGraphicsMDLen to this array's length, so code that fills one must
        /// set the other.
        /// </summary>
        public byte[] SRGraphicsMD;

        public SRGraphicsMetadata()
        {
            Cmd = 0;
            SRGraphicsMDTicks = 0;
            SRGraphicsMDLen = 0;
            SRGraphicsMD = null;
        }
    }

    [Serializable]
    public class SRGrphicsSurfaceItem
    {
        public int x { get; set; }
        public int y { get; set; }
        public int width { get; set; }
        public int height { get; set; }
    }

    [Serializable]
    public class SRGraphicsSurfaces
    {
        /// <summary>
        /// Kept apart from surfaces.Count and not updated when items are added.
        /// </summary>
        public int surfaceNum { get; set; }
        public List<SRGrphicsSurfaceItem> surfaces { get; set; }

        public SRGraphicsSurfaces()
        {
            surfaceNum = 0;
            // The 10 is only an initial capacity, and the list grows past it.
            surfaces = new List<SRGrphicsSurfaceItem>(10);
        }
    }

    [Serializable]
    public class SRGraphicsInfoMetadata : Metadata
    {
        public int SREncType;
        public int SREncFps;
        public int SREncTimeSpan;
        public int SREncPicQuality;
        public int SREncMonitorNum;
        public string SREncMonitorInfos;
        public long SREncTimeTicks;
        public long SREncTimeUtcTicks;
        public long SREncVersion;

        public SRGraphicsInfoMetadata()
        {
            SREncType = 0;
            SREncFps = 0;
            SREncTimeSpan = 0;
            SREncPicQuality = 0;
            SREncMonitorNum = 0;
            SREncMonitorInfos = "";
            SREncTimeTicks = 0;
            SREncTimeUtcTicks = 0;
            SREncVersion = 0;
        }
    }
}
