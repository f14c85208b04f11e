/*
 * Holds one slide of a map advertisement, whose wire layout depends on ControlId. Every slide
 * writes its id, Index and ControlId. Only a slide whose ControlId is exactly "Image" then writes
 * an optional image block, the company and activity ids, and Url. Read follows the same branch,
 * and for any other ControlId it resets the image and link fields to empty values.
 */
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public class MapAdSlideRecord : DataRecord
    {
        public string ControlId { get; set; }
        public int Index { get; set; }

        public int MapAdSlideId { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public byte[] ImageData { get; set; }
        public int CompanyId { get; set; }
        public int ActivityId { get; set; }
        public string Url { get; set; }
        
        #region Overrides of DataRecord

        public override object Key
        {
            get { return MapAdSlideId; }
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write((ushort)MapAdSlideId);
            // Index is stored in 16 unsigned bits, so a negative Index does not come back; in an
            // unchecked context -1 is read back as 65535.
            writer.Write((ushort)Index);
            // ControlId must be non-null. It is written before the branch so that Read can decide
            // which fields follow.
            writer.Write(ControlId);
            // String equality here is ordinal and case-sensitive, so "image" takes the short
            // layout.
            if (ControlId == "Image")
            {
                // Null and empty image data both become the -1 marker.
                if (ImageData != null && ImageData.Length > 0)
                {
                    writer.Write(ImageData.Length);
                    writer.Write(ImageData);
                    writer.Write((ushort)ImageWidth);
                    writer.Write((ushort)ImageHeight);
                }
                else
                {
                    writer.Write(-1); // no image data
                }

                writer.Write((ushort)CompanyId);
                writer.Write((ushort)ActivityId);
                // Url must be non-null for image slides, since BinaryWriter.Write(string) throws
                // on null.
                writer.Write(Url);
            }
        }

        public override void Read(BinaryReader reader)
        {
            MapAdSlideId = reader.ReadUInt16();
            Index = reader.ReadUInt16();
            ControlId = reader.ReadString();
            if (ControlId == "Image")
            {
                int imgDataLen = reader.ReadInt32();
                if (imgDataLen > 0)
                {
                    ImageData = reader.ReadBytes(imgDataLen);
                    ImageWidth = reader.ReadUInt16();
                    ImageHeight = reader.ReadUInt16();
                }
                else
                {
                    ImageData = null;
                    ImageWidth = 0;
                    ImageHeight = 0;
                }
                CompanyId = reader.ReadUInt16();
                ActivityId = reader.ReadUInt16();
                Url = reader.ReadString();
            }
            else
            {
                // Non-image slides are read back with no image, ids of 0 and an empty Url,
                // whatever values they held when written.
                ImageData = null;
                ImageWidth = 0;
                ImageHeight = 0;
                CompanyId = 0;
                ActivityId = 0;
                Url = "";
            }
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as MapAdSlideRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (MapAdSlideId != tobj.MapAdSlideId) return false;
            if (Index != tobj.Index) return false;
            if (ControlId != tobj.ControlId) return false;
            if (ImageWidth != tobj.ImageWidth) return false;
            if (ImageHeight != tobj.ImageHeight) return false;
            if (CompanyId != tobj.CompanyId) return false;
            if (ActivityId != tobj.ActivityId) return false;
            if (Url != tobj.Url) return false;
            if (!ByteArraysEqual(ImageData, tobj.ImageData)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Width and height are left out of the hash, although Equals still compares them.
            return BuildHashCode(MapAdSlideId, Index, ControlId, CompanyId, ActivityId, Url, ImageData);
        }

        #endregion
    }
}
