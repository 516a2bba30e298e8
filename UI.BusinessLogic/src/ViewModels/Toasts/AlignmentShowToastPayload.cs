/*
 * Builds a notification toast reporting that an alignment was recomputed, with its fit errors
 * converted to display units by the alignment's metrology building converter. Relationship
 * alignments report linear and angular max/RMS lines. Other alignments report max/RMS from their
 * last fit results. If the alignment or its converter is missing, the constructor returns early,
 * so the payload keeps only its base defaults and gets no severity, title or message.
 */
using System;
using System.Text;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using UI.Interfaces;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    public class AlignmentShowToastPayload : ShowToastPayload
    {
        public AlignmentShowToastPayload(Alignment alignment) : base()
        {
            var converter = alignment?.GetMetrologyBuilding()?.Converter;
            if (converter == null)
                return;

            Severity = ToastSeverity.Notification;
            // The alignment instance itself serves as the toast's identity.
            ToastID = alignment;
            ToastIcon = "AlignmentIcon";
            ToastDuration = TimeSpan.FromSeconds(3);

            if (alignment.Behavior is AlignmentRelationship relationship)
            {
                // Each of the linear and angular sections is added only when its result is
                // present. If both are null, the message ends up as an empty string.
                var message = new StringBuilder();
                if (relationship.RelationshipLinearResults != null)
                {
                    var max = converter.ToDisplay(relationship.RelationshipLinearResults.Max).DisplayValue;
                    var rms = converter.ToDisplay(relationship.RelationshipLinearResults.Rms).DisplayValue;
                    message.Append(string.Format(Strings.Dist_Max___0___Rms___1_, max, rms));
                }

                if (relationship.RelationshipAngularResults != null)
                {
                    // The line break is added only when the linear line already exists, so a lone
                    // angular result does not start with a blank line.
                    if (message.Length > 0)
                        message.AppendLine();
                    var max = converter.ToDisplayAngle(relationship.RelationshipAngularResults.Max).DisplayValue;
                    var rms = converter.ToDisplayAngle(relationship.RelationshipAngularResults.Rms).DisplayValue;
                    message.Append(string.Format(Strings.Ang_Max___0___Rms___1_, max, rms));
                }

                ToastMessage = message.ToString();
            }
            else
            {
                // For non-relationship behaviors the message is set only when fit results exist.
                // Otherwise ToastMessage keeps its base value.
                FitResults fitResults = alignment.LastFitResults;
                if (fitResults != null)
                {
                    var max = converter.ToDisplay(fitResults.Max).DisplayValue;
                    var rms = converter.ToDisplay(fitResults.Rms).DisplayValue;
                    ToastMessage = string.Format(Strings.Max___0___RMS___1_, max, rms);
                }
            }

            // The title is formatted from the alignment name and is set in both branches.
            ToastTitle = string.Format(Strings._0__Recomputed, alignment.Name);
            ToastFontSize = 18;
            ToastColor = "AlignmentToastTitleBrush";
        }
    }
}
