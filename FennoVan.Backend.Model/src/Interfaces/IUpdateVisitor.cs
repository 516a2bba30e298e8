/*
 * Declares a visitor with one void Visit overload per model type: features, alignments,
 * calibrations, scanner and white-light tools, reflectors, links, tips, motions, tool-change
 * commands and dimensions. Since every overload returns void, an implementation must keep whatever
 * it computes in its own state.
 */
using FennoVan.Backend.Model.Alignments;
using FennoVan.Backend.Model.Calibrations;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Backend.Model.Programs.Tools;
using FennoVan.Backend.Model.Reporting.Dimensions;
using FennoVan.Backend.Model.Tools;
using FennoVan.Backend.Model.Tools.Tracker;
using FennoVan.Backend.Model.Tools.Tracker.Alrinor;
using FennoVan.Backend.Model.Programs.Motions;
using FennoVan.Backend.Model.Tools.WhiteLight;
using FennoVan.Backend.Model.Tools.WhiteLight.Aicon;
using FennoVan.Backend.Model.Tools.WhiteLight.Valneno;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IUpdateVisitor
    {
        /// <summary>
        /// Overloads are bound at compile time by the argument's static type, so an argument typed
        /// as a base class reaches that base overload even where a more specific overload exists.
        /// </summary>
        void Visit(Feature item);
        void Visit(FrameAlignment alignment);
        void Visit(BestFitAlignment alignment);
        void Visit(Calibration calibration);

        void Visit(AlrinorTScan tool);
        void Visit(WhiteLightTool tool);
        void Visit(AiconPrimeScan primeScan);
        void Visit(ValnenoBlaze600 blaze);
        void Visit(ValnenoWLS400 wls400);
        void Visit(Reflector reflector);
        void Visit(Link link);
        void Visit(Tip tip);

        void Visit(JointMotion motion);
        void Visit(LinearMotion motion);
        void Visit(CircleMotion motion);
        void Visit(ArcMotion motion);
        void Visit(ChangeToolCommand command);
        void Visit(Dimension dimension);
    }
}
