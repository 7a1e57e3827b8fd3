/*
 * Supplies pane content for the highway application: each pane request gets a new HighwayPaneForm
 * whose Controller is a HighwayController holding both that form and this application.
 */
using Torrimex.Navsuite.Applications.Common;

namespace Torrimex.Navsuite.Applications.Highway
{
    public sealed class HighwayApplication : ApplicationBase
    {
        public HighwayApplication()
        {
        }

        public override void Initialise()
        {
        }

        protected override PaneBaseControl DeliverPaneChild(ChangePaneContentsEventArgs paneArgs)
        {
            HighwayPaneForm paneChild = new HighwayPaneForm();
            paneChild.Controller = new HighwayController(paneChild, this);
            return paneChild;
        }
    }
}
