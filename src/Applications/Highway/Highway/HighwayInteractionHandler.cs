/*
 * Declares an internal handler class whose constructor is empty.
 */
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Common;

namespace Torrimex.Navsuite.Applications.Highway
{
		internal class HighwayInteractionHandler
		{
		public HighwayInteractionHandler()
		{
		}
	}
}
