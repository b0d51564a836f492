/*
 * Builds a crudes container whose Crude is parsed from the given open spreadsheet.
 */
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
	public class ChevronCrudes : Crudes
	{
		public static ChevronCrudes Parse(XlsFile xls)
		{
			ChevronCrudes xCrudes = new ChevronCrudes();
			xCrudes.Crude = ChevronCrudesCrude.Parse(xls);
			return xCrudes;
		}
	}
}
