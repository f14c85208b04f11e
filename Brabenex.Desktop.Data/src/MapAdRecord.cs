/*
 * Holds one map advertisement: an optional image with its size, a minimum zoom, a display mode,
 * and links to an office and an activity place. The image block is written as a length, the bytes
 * and the two dimensions, or as the single length -1 when there is no image, so the dimensions are
 * on the wire only when image bytes are. Read resets the dimensions to zero when no image follows.
 */
using System;
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
    public class MapAdRecord : DataRecord
    {
        public int MapAdId { get; set; }
        public byte[] ImageData { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public double MinZoom { get; set; }
        public MapAdDisplayMode DisplayMode { get; set; }
        public int CompanyOfficeId { get; set; }
        public int ActivityPlaceId { get; set; }

        #region Overrides of DataRecord

        public override object Key
        {
            get { return MapAdId; }
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write((UInt16)MapAdId);
            // An empty array is treated like null, so the width and height of an image-less ad are
            // not written and are read back as 0.
            if (ImageData != null && ImageData.Length > 0)
            {
                writer.Write(ImageData.Length);
                writer.Write(ImageData);
                writer.Write((UInt16)ImageWidth);
                writer.Write((UInt16)ImageHeight);
            }
            else
            {
                writer.Write(-1); // no image data
            }
            // MinZoom is narrowed to float, so a value read back is the nearest float. For
            // example, 0.1 returns as about 0.100000001.
            writer.Write((float)MinZoom);
            // DisplayMode takes one byte, and Read casts the byte back without checking that it
            // names a defined member.
            writer.Write((byte)DisplayMode);
            writer.Write((UInt16)CompanyOfficeId);
            writer.Write((UInt16)ActivityPlaceId);
        }

        public override void Read(BinaryReader reader)
        {
            MapAdId = reader.ReadUInt16();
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
            MinZoom = reader.ReadSingle();
            DisplayMode = (MapAdDisplayMode)reader.ReadByte();
            CompanyOfficeId = reader.ReadUInt16();
            ActivityPlaceId = reader.ReadUInt16();
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as MapAdRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (MapAdId != tobj.MapAdId) return false;
            if (ImageWidth != tobj.ImageWidth) return false;
            if (ImageHeight != tobj.ImageHeight) return false;
            if (MinZoom != tobj.MinZoom) return false;
            if (DisplayMode != tobj.DisplayMode) return false;
            if (CompanyOfficeId != tobj.CompanyOfficeId) return false;
            if (ActivityPlaceId != tobj.ActivityPlaceId) return false;
            if (!ByteArraysEqual(ImageData, tobj.ImageData)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The hash uses a subset of the fields Equals compares, which keeps equal records at
            // equal hashes.
            return BuildHashCode(MapAdId, MinZoom, DisplayMode, CompanyOfficeId, ActivityPlaceId, ImageData);
        }

        #endregion
    }
}
