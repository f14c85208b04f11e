/*
 * Frames each event as a type byte, a 2-byte payload length and the payload that StatEvent.Write
 * produces. One reused MemoryStream buffers the payload so its length can be written first, and
 * reading uses the same buffer.
 */
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class StatEventSerializer: IStatEventSerializer
    {
        private MemoryStream cache = new MemoryStream();

        public void Serialize(StatEvent ev, BinaryWriter writer)
        {
            writer.Write((byte)ev.EventType);
            cache.SetLength(0);
            var cachewriter = new BinaryWriter(cache);
            ev.Write(cachewriter);
            // The length is cast to ushort, so a payload of 65536 bytes or more would not fit the
            // frame.
            writer.Write((ushort)cache.Length);
            cache.Position = 0;
            cache.WriteTo(writer.BaseStream);
        }

        public StatEvent DeserializeStatEvent(BinaryReader reader)
        {
            var type = reader.ReadByte();
            var length = (int)reader.ReadUInt16();
            if (cache.Capacity < length)
                cache.Capacity = length;
             
            cache.SetLength(length);
            // The payload is read even when the factory knows no type for it, so the reader moves
            // past the whole frame and the next one starts aligned; in that case null is returned.
            reader.Read(cache.GetBuffer(), 0, length); 
            var ev = StatEventByTypeFactory.GetNewStatEvent((StatEventType)type);
            if (ev != null)
            {
                cache.Position = 0;
                var cachereader = new BinaryReader(cache);
                ev.Read(cachereader);
            }
            return ev;
        }
    }
}
