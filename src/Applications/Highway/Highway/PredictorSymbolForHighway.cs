/*
 * Adapts the shared predictor symbol to the highway canvas and adds an on/off switch. It passes
 * the highway colour indices for the predictor line and the five-minute marks, enables minute
 * marks, starts switched off and draws through the base only while On.
 */
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Navsuite.Applications.Highway
{
	public class PredictorSymbolForHighway : Torrimex.Navsuite.SharedUI.PredictorSymbol, ISymbolOnOff 
	{
		private bool _On;
		private HighwayCanvas _Canvas;

		public PredictorSymbolForHighway(Canvas canvas) : 
			base(canvas, (int)HighwayColorEnum.PredictorLine, (int)HighwayColorEnum.Predictor5MinMark)
		{
			_Canvas = canvas as HighwayCanvas;
			MinuteMarks = true;
			_On = false;
		}

		public override void Draw(IGlobeContext g)
		{
			if (_On)
			{
				base.Draw (g);
			}
		}
		
		public bool On
		{
			get { return _On; }
			set { _On = value; }
		}
	}
}
