/*
 * Holds one upload request, the app version, user id and events, and converts it to and from a
 * binary layout. The layout is a format version, a packed app version, the user id bytes, an event
 * count, then each event through the serializer. Write and Read must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Brabenex.Desktop.Stat
{
    public class StatReportRequestData
    {
        public const ushort ThisRequestDataVersion = 1;
        
        public string AppVersion { get; set; }
        public Guid UserId { get; set; }
        public List<StatEvent> Events { get; set; }

        public void Write(BinaryWriter writer, IStatEventSerializer eventSerializer, CancellationToken cancellationToken)
        {
            writer.Write(ThisRequestDataVersion);

            var appVer = new Version(AppVersion);
            // Packs major into bits 0–7, minor into bits 8–15 and build into bits 16–31. For
            // example, "3.2.10" gives 3 + 512 + 655360 = 655875, and "3.2" has Build −1, which
            // masks to 65535. The revision is dropped, and new Version throws on a string it
            // cannot parse.
            var ver = (appVer.Major & 255) | ((appVer.Minor & 255) << 8) | ((appVer.Build & 65535) << 16);
            writer.Write(ver);
            
            writer.Write(UserId.ToByteArray());
            
            writer.Write(Events.Count);
            foreach (var ev in Events)
            {
                // Cancellation is checked before each event, so a cancel stops writing partway
                // through the list.
                cancellationToken.ThrowIfCancellationRequested();
                eventSerializer.Serialize(ev, writer);
            }
        }

        public void Read(BinaryReader reader, IStatEventSerializer eventSerializer)
        {
            // The format version is read and discarded, so the rest is read with the current
            // layout.
            reader.ReadUInt16();

            var ver = reader.ReadInt32();
            var major = (ver & 255);
            var minor = ((ver >> 8) & 255);
            // Unpacks the fields Write packed; the shift plus mask restores the build even when it
            // sets the sign bit.
            var build = ((ver >> 16) & 65535);
            AppVersion = $"{major}.{minor}.{build}";
            
            UserId = new Guid(reader.ReadBytes(16));
            
            int count = reader.ReadInt32();
            Events = new List<StatEvent>(count);
            while (count-- > 0)
            {
                Events.Add(eventSerializer.DeserializeStatEvent(reader));
            }
        }
    }
}
