/*
 * Checks that FeedbackRequestSerializer writes a FeedbackRequestModel to a stream and reads it
 * back unchanged, for three request data subtypes that share one user id.
 */
using System;
using System.IO;
using Brabenex.Model.Feedback;
using Xunit;

namespace Brabenex.Tests.Model
{
    public class FeedbackRequestSerializerTests
    {
        [Fact]
        public void EachRequestTypeRoundTrips()
        {
            var userId = Guid.NewGuid();
            var requests = new FeedbackRequestData[] {
                new AddCompanyRequestData { UserId = userId, SenderPhone = "22-33-44", CompanyName = "Новая", Details = "адрес" },
                new EditCompanyRequestData { UserId = userId, SenderEmail = "a@b.example", CompanyId = 7, OldCompanyName = "Старая", Details = "d" },
                new MapEditRequestData { UserId = userId, BuildingId = 12, Lon = 150.8, Lat = 59.56, Type = MapEditRequestType.AddBuilding, Details = "нет дома" }
            };
            var serializer = new FeedbackRequestSerializer();
            foreach (var data in requests) {
                var stream = new MemoryStream();
                // RequestDataType carries the concrete type name, and the test expects reading to
                // return an instance of that same subtype in Data.
                serializer.Serialize(stream, new FeedbackRequestModel { RequestDataType = data.GetType().Name, Generator = "test", Data = data });
                // Writing leaves the MemoryStream positioned at its end, so it is rewound before
                // reading.
                stream.Position = 0;
                var read = serializer.Deserialize(stream);

                Assert.IsType(data.GetType(), read.Data);
                Assert.Equal(data.GetType().Name, read.RequestDataType);
                // Every public property of the subtype, inherited ones included, must compare
                // equal after the round trip.
                foreach (var property in data.GetType().GetProperties()) {
                    Assert.Equal(property.GetValue(data), property.GetValue(read.Data));
                }
            }
        }
    }
}
