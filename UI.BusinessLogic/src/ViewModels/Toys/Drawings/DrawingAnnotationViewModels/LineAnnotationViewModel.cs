  /*
   * Represents a line annotation by two endpoints plus optional arrowheads at either end. Changing
   * any endpoint recomputes the two triangle corners of each arrowhead and raises change
   * notifications for all of them. Endpoint moves are recorded as undoable steps by saving the
   * Old* snapshot with SavePointsForCommand before the move and calling AddPointMoveCommandToStack
   * afterwards, which runs a combined command for the owning toy's box and for the points. The
   * arrow flags are edited through lazily built BoolValue editors that produce commands. Restore
   * and Set recompute the arrow geometry, because it is not serialized.
   */
  using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
    [Serializable]
    public class LineAnnotationViewModel : AnnotationWithStrokeViewModel, ITwoPointViewModel
    {
        private double _x1;
        private double _y1;
        private double _x2;
        private double _y2;
        private BoolValue _startArrowValue;
        private BoolValue _endArrowValue;

        #region Properties

        /// <summary>
        /// Reads back the endpoints and arrow flags. The arrowhead corner coordinates are not
        /// stored and are rebuilt in Restore.
        /// </summary>
        protected LineAnnotationViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue("X1", out _x1);
            info.GetValue("Y1", out _y1);
            info.GetValue("X2", out _x2);
            info.GetValue("Y2", out _y2);
            info.GetValue("StartArrow", out _startArrow);
            info.GetValue("EndArrow", out _endArrow);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("X1", _x1);
            info.AddValue("Y1", _y1);
            info.AddValue("X2", _x2);
            info.AddValue("Y2", _y2);
            info.AddValue("StartArrow", _startArrow);
            info.AddValue("EndArrow", _endArrow);
            base.GetObjectData(info, context);
        }
#endregion

        public LineAnnotationViewModel(IFacade facade, DrawingAnnotation annotationToy) : base(facade, annotationToy)
        {

        }

        /// <summary>
        /// Each endpoint setter notifies unconditionally and recomputes every arrow point, so
        /// setting all four coordinates performs four recalculations.
        /// </summary>
        public double X1
        {
            get => _x1;
            set
            {
                _x1 = value;
                RaisePropertyChanged(nameof(X1));
                CalculateArrowPoints();
            }
        }

        public double Y1
        {
            get => _y1;
            set
            {
                _y1 = value;
                RaisePropertyChanged(nameof(Y1));
                CalculateArrowPoints();
            }
        }

        public double X2
        {
            get => _x2;
            set
            {
                _x2 = value;
                RaisePropertyChanged(nameof(X2));
                CalculateArrowPoints();
            }
        }

        public double Y2
        {
            get => _y2;
            set
            {
                _y2 = value;
                RaisePropertyChanged(nameof(Y2));
                CalculateArrowPoints();
            }
        }

        public object PointsChangedTrigger { get; set; }

        /// <summary>
        /// Assigning a fresh object guarantees that the value differs from the previous one, so
        /// anything bound to PointsChangedTrigger always sees a change.
        /// </summary>
        public void TriggerBoundingBox()
        {
            PointsChangedTrigger = new object();
            RaisePropertyChanged(nameof(PointsChangedTrigger));
        }

        public double OldX1 { get; set; }
        public double OldY1 { get; set; }
        public double OldX2 { get; set; }
        public double OldY2 { get; set; }

        /// <summary>
        /// Must run before the endpoints move, so that AddPointMoveCommandToStack has the starting
        /// coordinates to pair with the new ones.
        /// </summary>
        public void SavePointsForCommand()
        {
            OldX1 = X1;
            OldY1 = Y1;
            OldX2 = X2;
            OldY2 = Y2;
        }

        /// <summary>
        /// Builds a box command from the toy view model's current and Old* position values and a
        /// points command from the current and saved endpoints. It joins them under the points
        /// command's description and runs them together as one MultiCommand.
        /// </summary>
        public void AddPointMoveCommandToStack()
        {
            var toyVm = _facade.ViewModelForToy(_annotationToy) as DrawingAnnotationToyViewModel;
            var command1 = new SetDrawingItemPositionAndSizeCommand(_facade, _annotationToy, toyVm.Top, toyVm.Left, toyVm.Width, toyVm.Height, toyVm.Angle, toyVm.OldTop, toyVm.OldLeft, toyVm.OldWidth, toyVm.OldHeight, toyVm.OldAngle);
            var command2 = new SetDrawingLinePointsCommand(_facade, _annotationToy, X1, Y1, X2, Y2, OldX1, OldY1, OldX2, OldY2);

            var combined = new MultiCommand(_facade, new List<UI.BusinessLogic.Base.CommandBase> { command1, command2 }, command2.Description);
            combined.Run();
        }

        private bool _startArrow;
        /// <summary>
        /// Setter raises no change notification; the editor below reads the backing field through
        /// its DataSource instead.
        /// </summary>
        public bool StartArrow
        {
            get => _startArrow;
            set
            {
                _startArrow = value;
            }
        }

        /// <summary>
        /// Lazily built checkbox whose changes become a command setting the private _startArrow
        /// field on the toy's AnnotationVm.
        /// </summary>
        [Property(PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue StartArrowValue
        {
            get
            {
                if (_startArrowValue == null)
                {
                    _startArrowValue = new BoolValue(() => Strings.Start_Arrow, DisplayPropertyTooltip.None);
                    _startArrowValue.DataSource = () => _startArrow;
                    _startArrowValue.CommandWhenChanged =
                        val =>
                            new SetViewModelPropertyCommand(_facade, this.GetPropOrField(nameof(_startArrow)),
                                _annotationToy,
                                toyVm => ((DrawingAnnotationToyViewModel) toyVm).AnnotationVm, val);
                }

                return _startArrowValue;
            }
        }


        private bool _endArrow;
        public bool EndArrow
        {
            get => _endArrow;
            set
            {
                _endArrow = value;
            }
        }

        /// <summary>
        /// Same pattern as StartArrowValue, applied to the _endArrow field.
        /// </summary>
        [Property(PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue EndArrowValue
        {
            get
            {
                if (_endArrowValue == null)
                {
                    _endArrowValue = new BoolValue(() => Strings.End_Arrow, DisplayPropertyTooltip.None);
                    _endArrowValue.DataSource = () => _endArrow;
                    _endArrowValue.CommandWhenChanged =
                        val =>
                            new SetViewModelPropertyCommand(_facade, this.GetPropOrField(nameof(_endArrow)),
                                _annotationToy,
                                toyVm => ((DrawingAnnotationToyViewModel) toyVm).AnnotationVm, val);
                }
                return _endArrowValue;
            }
        }

        public double StartArrowX2 { get; set; }
        public double StartArrowY2 { get; set; }
        public double StartArrowX3 { get; set; }
        public double StartArrowY3 { get; set; }

        public double EndArrowX2 { get; set; }
        public double EndArrowY2 { get; set; }
        public double EndArrowX3 { get; set; }
        public double EndArrowY3 { get; set; }

        /// <summary>
        /// For each end, v is the unit direction pointing out past that end, and the two corners
        /// lie 10 back along v and 10 to either side. For example, for (0,0)-(100,0), v=(1,0), so
        /// the end arrow's corners are (90,10) and (90,-10). The start arrow, with v=(-1,0), gets
        /// (10,-10) and (10,10).
        /// </summary>
        private void CalculateArrowPoints()
        {
            // END ARROW
            NVector v = new NVector(X2 - X1, Y2 - Y1);
            v.Normalize();
            EndArrowX2 = X2 - v.X*10 - v.Y*10;
            EndArrowY2 = Y2 - v.Y*10 + v.X*10;
            EndArrowX3 = X2 - v.X * 10 + v.Y * 10;
            EndArrowY3 = Y2 - v.Y * 10 - v.X * 10;

            // START ARROW
            v = new NVector(X1 - X2, Y1 - Y2);
            v.Normalize();
            StartArrowX2 = X1 - v.X * 10 - v.Y * 10;
            StartArrowY2 = Y1 - v.Y * 10 + v.X * 10;
            StartArrowX3 = X1 - v.X * 10 + v.Y * 10;
            StartArrowY3 = Y1 - v.Y * 10 - v.X * 10;

            RaisePropertyChanged(nameof(StartArrowX2));
            RaisePropertyChanged(nameof(StartArrowY2));
            RaisePropertyChanged(nameof(StartArrowX3));
            RaisePropertyChanged(nameof(StartArrowY3));
            RaisePropertyChanged(nameof(EndArrowX2));
            RaisePropertyChanged(nameof(EndArrowY2));
            RaisePropertyChanged(nameof(EndArrowX3));
            RaisePropertyChanged(nameof(EndArrowY3));
        }

        /// <summary>
        /// Rebuilds the arrow points after restore, since they are derived values that are never
        /// serialized.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            CalculateArrowPoints();
        }

        /// <summary>
        /// Copies the endpoints through their setters, which also recomputes the arrowheads, and
        /// the flags through their setters, which do not notify; then it defers to base.Set.
        /// </summary>
        public override void Set(AnnotationBaseViewModel source)
        {

            var lineBase = source as LineAnnotationViewModel;

            if (lineBase != null)
            {
                X1 = lineBase.X1;
                Y1 = lineBase.Y1;
                X2 = lineBase.X2;
                Y2 = lineBase.Y2;
                StartArrow = lineBase.StartArrow;
                EndArrow = lineBase.EndArrow;
            }

            base.Set(source);
        }
    }
}
