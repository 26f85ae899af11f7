/*
 * Serializable event record stored in recording logs: a type name, text, a payload byte array, a
 * searchable flag, an Id and an event time in ticks, derived from Metadata so it can be serialized
 * and deserialized with the other metadata kinds. DeepClone copies the whole object through a
 * BinaryFormatter round trip, while ShallowClone shares the payload array. Equals and GetHashCode
 * are built over the same five fields so instances work as dictionary keys and in set lookups. A
 * small three-part type name class and two fixed subclasses for session pause and resume follow.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
namespace SmAudCommon
{
    [Serializable]
    public class EventMetadata : Metadata, IDisposable
    {
        public EventMetadata() {}
        public EventMetadata(string _eventType, string _text, byte[] _data, bool _searchable) {
            type = _eventType;
            text = _text;
            data = _data;
            searchable = _searchable;
        }
        /// <summary>
        /// Starts as Guid.Empty and is not set by either constructor.
        /// </summary>
        public Guid Id = Guid.Empty;
        public string type;
        public string text;
        public byte[] data;
        public bool searchable;
        /// <summary>
        /// Not set by the constructors, so it stays 0 until assigned.
        /// </summary>
        public long eventTimeTicks;
        #region deep copy
        private object Clone() 
        {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// The object graph is written to memory and read back, so every field, including the data
        /// array and strings, comes back as an independent copy.
        /// </summary>
        public EventMetadata DeepClone()
        {
            using (Stream objectStream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter() ;
                formatter.Serialize(objectStream, this);
                // The stream must be rewound, otherwise Deserialize would start reading at the end
                // of what was just written.
                objectStream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(objectStream) as EventMetadata;
            }
        }
        #endregion

        /// <summary>
        /// MemberwiseClone copies field values only, so the clone and the original share the same
        /// data array and edits to its contents show in both.
        /// </summary>
        public EventMetadata ShallowClone()
        {
            return this.Clone() as EventMetadata;
        }
        
        #region Capable of Working in Collections
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            EventMetadata item = obj as EventMetadata;
            if (item == null)
            {
                return false;
            }

            // The data payload is not compared, so two events that differ only in their bytes are
            // equal.
            if (Id == item.Id
                && type  == item.type
                && eventTimeTicks  == item.eventTimeTicks
                && text == item.text
                && searchable == item.searchable)                    
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same five fields that Equals compares, so equal objects always produce
            // the same formatted string and hash.
            return string.Format("{0}{1}{2}{3}{4}",Id, type, eventTimeTicks ,text , searchable ).GetHashCode();
        }
        #endregion

        /// <summary>
        /// Clears the fields except searchable, then forces a garbage collection.
        /// </summary>
        public void Dispose()
        {
            Id = Guid.Empty;
            type = null;
            text = null;
            data = null;
            eventTimeTicks = 0;
            GC.Collect();
        }
    }

    /// <summary>
    /// Three-part event type name; ToString gives "(A.B.C)" for parts "A", "B" and "C".
    /// </summary>
    public class OemEventType
    {
        public OemEventType(string type1, string type2, string type3)
        {
            Type1 = type1;
            Type2 = type2;
            Type3 = type3;
        }

        public string Type1 { get; set; }
        public string Type2 { get; set; }
        public string Type3 { get; set; }

        public override string ToString()
        {
            return "(" + Type1 + "." + Type2 + "." + Type3 + ")";
        }
    }

    public class OemPauseRecordEventType : OemEventType
    {
        public OemPauseRecordEventType() : 
            base("Obrotro", "UserApi", "SessionPause")
        {
        }
        /// <summary>
        /// Returns the same three parts joined by dots without the parentheses that ToString adds.
        /// </summary>
        public static string Type()
        {
            return "Obrotro.UserApi.SessionPause";
        }
    }
    
    public class OemResumeRecordEventType : OemEventType
    {
        public OemResumeRecordEventType() :
            base("Obrotro", "UserApi", "SessionResume")
        {
        }
        /// <summary>
        /// Like the pause type, this static name omits the parentheses of ToString.
        /// </summary>
        public static string Type()
        {
            return "Obrotro.UserApi.SessionResume";
        }
    }

}
