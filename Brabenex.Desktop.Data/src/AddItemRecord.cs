/*
 * Wraps one data record of any supported kind together with a one-byte kind tag, so a stream can
 * carry additions of mixed record types. Write emits the tag and then lets the wrapped record
 * write its own fields. Read reads the tag first, creates an empty record of the matching class,
 * and hands the rest of the stream to that record's Read. The tag and the wrapped record's class
 * must agree when writing, because the reader picks the payload layout from the tag alone. The
 * wrapper has no key of its own.
 */
using System;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public class AddItemRecord : DataRecord
    {
        public DataItemType ItemType { get; set; }
        public DataRecord Item { get; set; }

        /// <summary>
        /// Reading Key throws NotSupportedException, so any code that asks a record for its key
        /// fails on this wrapper.
        /// </summary>
        public override object Key
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Resolves ItemType through DataItemTypeHelper's position table rather than through the
        /// switch in Read, so a kind added to that switch also needs an entry there for this method
        /// to resolve it.
        /// </summary>
        public Type GetRecordType()
        {
            return DataItemTypeHelper.GetRecordType(ItemType);
        }

        #region Overrides of DataRecord

        public override void Write(BinaryWriter writer)
        {
            // The tag byte comes first because Read needs it before it knows which class to
            // construct. Item is not checked against ItemType here, and a mismatch would make Read
            // parse the payload with the wrong layout. Item must be set, since it is dereferenced
            // next.
            writer.Write((byte)ItemType);
            Item.Write(writer);
        }

        public override void Read(BinaryReader reader)
        {
            ItemType = (DataItemType)reader.ReadByte();
            // Each case creates an empty record whose own Read defines the payload layout. A byte
            // matching no listed kind throws before any payload bytes are consumed.
            switch (ItemType)
            {
                case DataItemType.Activity:
                    Item = new ActivityRecord();
                    break;
                case DataItemType.ActivityCalendarItem:
                    Item = new ActivityCalendarItemRecord();
                    break;
                case DataItemType.ActivityCompany:
                    Item = new ActivityCompanyRecord();
                    break;
                case DataItemType.ActivityPlace:
                    Item = new ActivityPlaceRecord();
                    break;
                case DataItemType.ActivityRubric:
                    Item = new ActivityRubricRecord();
                    break;
                case DataItemType.ActivityRubricLink:
                    Item = new ActivityRubricLinkRecord();
                    break;
                case DataItemType.Address:
                    Item = new AddressRecord();
                    break;
                case DataItemType.Building:
                    Item = new BuildingRecord();
                    break;
                case DataItemType.Company:
                    Item = new CompanyRecord();
                    break;
                case DataItemType.CompanyOffice:
                    Item = new CompanyOfficeRecord();
                    break;
                case DataItemType.CompanyRubric:
                    Item = new CompanyRubricRecord();
                    break;
                case DataItemType.Contact:
                    Item = new ContactRecord();
                    break;
                case DataItemType.MapObject:
                    Item = new MapObjectRecord();
                    break;
                case DataItemType.Road:
                    Item = new RoadRecord();
                    break;
                case DataItemType.Rubric:
                    Item = new RubricRecord();
                    break;
                case DataItemType.RubricCategory:
                    Item = new RubricCategoryRecord();
                    break;
                case DataItemType.Street:
                    Item = new StreetRecord();
                    break;
                case DataItemType.MapAd:
                    Item = new MapAdRecord();
                    break;
                case DataItemType.MapAdSlide:
                    Item = new MapAdSlideRecord();
                    break;
                case DataItemType.StartupAd:
                    Item = new StartupAdRecord();
                    break;
                case DataItemType.PTRoute:
                    Item = new PTRouteRecord();
                    break;
                case DataItemType.PTRouteMaster:
                    Item = new PTRouteMasterRecord();
                    break;
                case DataItemType.PTRouteSegment:
                    Item = new PTRouteSegmentRecord();
                    break;
                case DataItemType.PTRouteStop:
                    Item = new PTRouteStopRecord();
                    break;
                case DataItemType.PTStop:
                    Item = new PTStopRecord();
                    break;
                default:
                    throw new Exception("Unknown item type");
            }
            // Runs only after the switch has set Item, with the stream positioned just past the
            // tag byte.
            Item.Read(reader);
        }

        #endregion
    }
}
