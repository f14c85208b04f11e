/*
 * Converts between DataItemType values and record classes by position in one fixed list, where the
 * entry at index i corresponds to enum value i + 1. The list's order therefore defines the numeric
 * mapping, and reordering or inserting entries changes which class each enum value resolves to.
 */
using System;
using System.Collections.Generic;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public static class DataItemTypeHelper
    {
        private static List<Type> TypeIndex = new List<Type>
        {
            typeof (ActivityCalendarItemRecord),
            typeof (ActivityCompanyRecord),
            typeof (ActivityPlaceRecord),
            typeof (ActivityRecord),
            typeof (ActivityRubricLinkRecord),
            typeof (ActivityRubricRecord),
            typeof (AddressRecord),
            typeof (BuildingRecord),
            typeof (CompanyOfficeRecord),
            typeof (CompanyRecord),
            typeof (CompanyRubricRecord),
            typeof (ContactRecord),
            typeof (MapObjectRecord),
            typeof (RoadRecord),
            typeof (RubricCategoryRecord),
            typeof (RubricRecord),
            typeof (StreetRecord),
            typeof (MapAdRecord),
            typeof (MapAdSlideRecord),
            typeof (PTRouteRecord),
            typeof (PTRouteMasterRecord),
            typeof (PTStopRecord),
            typeof (PTRouteSegmentRecord),
            typeof (PTRouteStopRecord),
            typeof (StartupAdRecord),
        };

        public static Type GetRecordType(DataItemType itemType)
        {
            // Value 1 maps to index 0, which is ActivityCalendarItemRecord. A value of 0, or one
            // above the list count, makes the List indexer throw ArgumentOutOfRangeException.
            return TypeIndex[((int)itemType - 1)];
        }

        public static DataItemType GetDataItemType(Type recType)
        {
            // IndexOf matches the exact type, so any type not in the list gives -1 and ends in the
            // exception below.
            var id = TypeIndex.IndexOf(recType);
            if (id >= 0)
            {
                return (DataItemType)(id + 1);
            }
            throw new InvalidOperationException("Wrong type passed");
        }
    }
}
