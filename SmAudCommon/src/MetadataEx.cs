/*
 * Keeps the older event metadata layout without Id and event time, which the binder in Metadata.cs
 * maps older event records onto, plus a container pairing raw event bytes with extra strings.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;

namespace SmAudCommon
{
    /// <summary>
    /// It's obslete.
    /// </summary>
    [Serializable]
    public class EventMetadata_19_6 : Metadata {
        public EventMetadata_19_6() {}
        public EventMetadata_19_6(string _eventType, string _text, byte[] _data, bool _searchable) {
            type = _eventType;
            text = _text;
            data = _data;
            searchable = _searchable;
        }
        public string type;
        public string text;
        public byte[] data;
        public bool searchable;
    }

    [Serializable]
    public class EventExtData
    {
        public byte[] originData;
        public string[] ExtData;

        public EventExtData(byte[] _data, string[] _ExtData)
        {
            originData = _data;
            ExtData = _ExtData;
        }
    }
}
