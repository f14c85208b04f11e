/*
 * Holds one building's fields, serializes them in a fixed binary layout, and presents them through
 * IBuilding and IMapObject. Geometry and label position are rounded to single precision as they
 * are set. Equality, hashing and writing all work from the rounded vertex copy. Read assigns
 * through the public setters, so loaded and assigned data are rounded the same way. Several
 * interface members the record cannot supply throw NotSupportedException.
 */
using System;
using System.IO;
using System.Linq;
using Brabenex.Data.Packaging;
using Brabenex.Geom;
using Brabenex.Model;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data;

namespace Brabenex.Desktop.Data
{
    public sealed class BuildingRecord : DataRecord, IBuilding
    {
        #region Implementation of IBuilding

        public int BuildingId { get; set; }
        public int AddressId { get; set; }

        public int BuildingType { get; set; }

        private Polygon polygon;
        /// <summary>
        /// Rounded copy of the polygon's vertices. It stays null until Geom is first set, and it is
        /// what Equals, GetHashCode and Write see.
        /// </summary>
        private Point[] roundedVertices;

        public Polygon Geom
        {
            get { return polygon; }
            // The setter reads value.Vertices, so assigning null throws NullReferenceException.
            set
            {
                polygon = value;
                // The vertices are copied before rounding, so the Polygon passed in keeps its own
                // points. Equals, GetHashCode and Write use this copy, so two buildings whose
                // vertices differ only below single precision compare equal.
                roundedVertices = polygon.Vertices.ToArray();
                RoundVerticesToSingle(roundedVertices);
            }
        }

        private Point labelCenter;

        public Point LabelCenter
        {
            get { return labelCenter; }
            set
            {
                // Null is kept as null. Any other point is replaced by a new one with each
                // coordinate cast through float; for example, an X of 1.23456789012 becomes about
                // 1.2345679.
                if (value == null)
                {
                    labelCenter = null;
                    return;
                }
                labelCenter = new Point((float)value.X, (float)value.Y);
            }
        }

        public float Floors { get; set; }
        /// <summary>
        /// Height reports Floors unchanged, and assigning it throws; set Floors instead.
        /// </summary>
        public float Height { get { return Floors; } set { throw new NotSupportedException(); } }

        public string Name { get; set; }

        public bool HideHouseNo { get; set; }

        #endregion

        /// <summary>
        /// These explicit IBuilding members throw on any access. The record keeps only AddressId,
        /// not an address object.
        /// </summary>
        string IBuilding.BestDisplayId { get { throw new NotSupportedException(); } }
        IAddress IBuilding.Address { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        #region Implementation of IMapObject

        /// <summary>
        /// The map-object id is the building id, so both interfaces identify the record by the same
        /// number.
        /// </summary>
        int IMapObject.MapObjectId
        {
            get { return BuildingId; }
        }

        MapObjectType IMapObject.Type
        {
            get { return MapObjectType.Building; }
            set { throw new NotSupportedException(); }
        }

        Geometry IMapObject.Geom
        {
            get { return Geom; }
        }

        #endregion

        #region Overrides of DataRecord

        public override void Write(BinaryWriter writer)
        {
            // Ids are cut to 16 bits and BuildingType to 8. In an unchecked context, an id of
            // 70000 is written as 4464. Name must be non-null, since BinaryWriter.Write(string)
            // throws on null.
            writer.Write((UInt16)BuildingId);
            writer.Write((UInt16)AddressId);
            writer.Write((byte)BuildingType);
            // Writes the rounded copy, not the polygon's own vertices.
            WriteVertices(writer, roundedVertices);
            WritePoint(writer, LabelCenter);
            writer.Write(Floors);
            writer.Write(Name);
            writer.Write(HideHouseNo);
        }

        public override void Read(BinaryReader reader)
        {
            // Fields are read in exactly the order Write emits them. Changing one method without
            // the other shifts every later field.
            BuildingId = reader.ReadUInt16();
            AddressId = reader.ReadUInt16();
            BuildingType = reader.ReadByte();
            // Assigns through the Geom setter so roundedVertices is rebuilt for the loaded
            // polygon.
            Geom = new Polygon(ReadVertices(reader));
            LabelCenter = ReadPoint(reader);
            Floors = reader.ReadSingle();
            Name = reader.ReadString();
            HideHouseNo = reader.ReadBoolean();
        }

        public override object Key { get { return BuildingId; } }

        public override bool Equals(object obj)
        {
            var tobj = obj as BuildingRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (BuildingId != tobj.BuildingId) return false;
            if (AddressId != tobj.AddressId) return false;
            if (BuildingType != tobj.BuildingType) return false;
            // Compares rounded vertices only, so polygons that differ below float precision count
            // as equal, in line with GetHashCode.
            if (!AreSequencesEqual(roundedVertices, tobj.roundedVertices)) return false;
            if (!Equals(LabelCenter, tobj.LabelCenter)) return false;
            if (Floors != tobj.Floors) return false;
            if (Name != tobj.Name) return false;
            if (HideHouseNo != tobj.HideHouseNo) return false ;
            return true;
        }

        public override int GetHashCode()
        {
            return BuildHashCode(BuildingId, AddressId, BuildingType, roundedVertices, LabelCenter, Floors, Name, HideHouseNo);
        }

        #endregion

        #region Implementation of IEquatable<IMapObject>

        /// <summary>
        /// Delegates to Equals(object), so another IMapObject is equal only if it is a
        /// BuildingRecord with the same fields.
        /// </summary>
        bool IEquatable<IMapObject>.Equals(IMapObject other)
        {
            return Equals(other);
        }

        #endregion

        #region Implementation of ITagged

        public string GetTagValue(string tag)
        {
            return MapObjectTagHelper.GetTagValue(this, tag);
        }

        #endregion
    }
}
