using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// The download screen's filter conditions: the condition rows' minimum and maximum become
    /// conditions that compare an assay's value in the row's unit. The grids themselves are WPF.
    /// </summary>
    public class FilterTests
    {
        /// <summary>A condition row as BuildBindingData lays it out: name, min, max, unit.</summary>
        private static VALVARIADataRecord Row(TestHost host, string property, double? min, double? max, string unit)
        {
            var record = new VALVARIADataRecord
            {
                Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Property, Property = host.PropertyList.Find(property) }
            };
            record.DataColumns.Add(property);
            record.DataColumns.Add(min);
            record.DataColumns.Add(max);
            record.DataColumns.Add(unit);
            return record;
        }

        [Fact]
        public void GetPropertyFilter_DensityRangeInApi_MatchesBaseDensitiesInsideTheRange()
        {
            using (TestHost host = new TestHost())
            {
                var viewModel = new VALVARIAAssayFilterConditionViewModel(host.Container, host.EventAggregator);
                viewModel.RawData.DataRecords.Add(Row(host, "StdLiquidDensity", 30.0, 40.0, "API"));
                viewModel.RawData.DataRecords.Add(Row(host, "SulfurByWt", null, null, "wt %"));

                var conditions = viewModel.GetPropertyFilter();

                // A row without limits gives no condition; 850 kg/m3 is 35 API, 900 is 26, 800 is 45.
                Assert.Equal(2, conditions.Count);
                Assert.All(conditions, c => Assert.True(c.IsMatchCondition(850.0)));
                Assert.False(conditions[0].IsMatchCondition(900.0));
                Assert.False(conditions[1].IsMatchCondition(800.0));
            }
        }
    }
}
