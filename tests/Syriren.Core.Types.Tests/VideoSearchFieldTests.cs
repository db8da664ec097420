/*
 * Tests how VideoSearchFieldCollection.AddNew picks the field class from a field name or a type
 * string, and how range fields convert their bounds to and from text.
 */
using System;
using Syriren.Core.Interfaces.VideoSearch;
using Syriren.Core.Types.VideoSearch;
using Xunit;

namespace Syriren.Core.Types.Tests
{
    public class VideoSearchFieldTests
    {
        [Fact]
        public void FieldsTakeTheClassAndConverterOfTheirType()
        {
            VideoSearchFieldCollection<VideoSearchDataField> fields = new VideoSearchFieldCollection<VideoSearchDataField>();
            // PT1M30S is an XML duration of 1 minute 30 seconds, read as 90 seconds.
            VideoSearchDataRangeField<TimeSpan?> duration = Assert.IsType<VideoSearchDataRangeField<TimeSpan?>>(fields.AddNew(FieldName.Duration));
            duration.SetMinInclusiveFromString("PT1M30S");
            Assert.Equal(TimeSpan.FromSeconds(90), duration.MinInclusive);
            // An unset bound gives null rather than an empty string.
            Assert.Null(duration.MaxInclusiveToString());

            VideoSearchDataRangeField<Single?> ratio = Assert.IsType<VideoSearchDataRangeField<Single?>>(fields.AddNew("float"));
            // Renaming the field is what lets the indexer find it below under
            // FieldName.AmountOfMotionRatio.
            ratio.Name = "amountofmotionratio";
            ratio.SetMaxInclusiveFromString("0.5");
            Assert.Equal("0.5", ratio.MaxInclusiveToString());

            Assert.Same(ratio, fields[FieldName.AmountOfMotionRatio]);
            Assert.Null(fields[FieldName.Title]);
            // A type string with no range class gives the plain data field.
            Assert.IsType<VideoSearchDataField>(fields.AddNew("list-multi"));
            Assert.Equal("Duration", fields[FieldName.Duration].Label);
        }

        [Fact]
        public void DoubleField_KeepsADoublesDigits()
        {
            VideoSearchFieldCollection<VideoSearchDataField> fields = new VideoSearchFieldCollection<VideoSearchDataField>();
            // The double type keeps all nine decimal digits, which a Single could not hold.
            IVideoSearchDataRangeField ratio = (IVideoSearchDataRangeField)fields.AddNew("double");
            ratio.SetMinInclusiveFromString("0.123456789");
            Assert.Equal("0.123456789", ratio.MinInclusiveToString());
        }
    }
}
