/*
 * Copies and scales lists of GDT features and datum uses while a GDTReuseMgr remembers which
 * features were already copied or scaled, so a feature reachable from several lists is copied once
 * and scaled once. The manager is keyed by the original object, so callers pass the same manager
 * through a whole copy or scale pass. Each method also accepts a null manager, in which case
 * nothing is tracked.
 */
using System.Collections.Generic;

using GARSALIA.Geometry;
using GARSALIA.Core;

namespace GARSALIA.GDT
{
   internal static class GDTExtensionMethods
   {
      /// <summary>
      /// Creates a copy of the provided list of GDT Features.
      /// </summary>
      /// <param name="feats">in: the list to copy.</param>
      /// <param name="reuseMgr">in: manager to track reused objects.</param>
      /// <returns>A copy of the provided list.</returns>
      public static List<GDTFeature> DeepCopy(this List<GDTFeature> feats, GDTReuseMgr reuseMgr)
      {
         List<GDTFeature> retList = new List<GDTFeature>();
         foreach( GDTFeature feat in feats )
         {
            // If this feature was copied earlier in the same pass, that copy is reused so every
            // list points to one new object.
            GDTFeature retFeat = reuseMgr?.GetFeatureCopy(feat);
            if(retFeat != null)
            {
               retList.Add(retFeat);
               continue;
            }

            retFeat = feat.MakeCopy();
            // Registering here means a later duplicate of feat, in this list or another, hits the
            // lookup above.
            reuseMgr?.RegisterFeatureCopy(feat, retFeat);
            retList.Add(retFeat);
         }
            
         return retList;
      }

      /// <summary>
      /// Creates a deep copy of a list of datum uses.
      /// </summary>
      /// <param name="datUses">in: the list of datum uses to copy.</param>
      /// <param name="reuseMgr">in: used to track duplicated objects.</param>
      /// <returns>A list.</returns>
      public static List<GDTDatumUse> DeepCopy(this List<GDTDatumUse> datUses, GDTReuseMgr reuseMgr)
      {
         List<GDTDatumUse> retList = new List<GDTDatumUse>();
         foreach(GDTDatumUse datUse in datUses)
         {
            // Datum uses are rebuilt through CreateInstance and Set rather than looked up, so they
            // are not deduplicated themselves; the manager is only passed down to Set.
            GDTDatumUse tmpDatUse = datUse.CreateInstance<GDTDatumUse>();
            tmpDatUse.Set(datUse, reuseMgr);
            retList.Add(tmpDatUse);
         }
         return retList;
      }

      public static void Scale(this List<GDTFeature> feats, double sLength, double sAngle, GDTReuseMgr reuseMgr)
      {
         foreach( GDTFeature feat in feats )
         {
            // Comparing with true treats a null manager as not scaled. Without the mark, a feature
            // listed twice would be scaled twice, e.g. by 2 and again by 2, giving 4.
            if(reuseMgr?.IsFeatureScaled(feat) == true)
               continue;
            feat.Scale(sLength, sAngle);
            reuseMgr?.MarkFeatureAsScaled(feat);
         }
            
         return;
      }
   }



   /// <summary>
   /// A class to manage reused objects.
   /// </summary>
   public class GDTReuseMgr
   {
      Dictionary<GDTFeature, GDTFeature> _featCopyDict;
      Dictionary<GDTFeature, bool> _featScaleDict;

      Dictionary<GDTDatum, GDTDatum> _datCopyDict;
      Dictionary<GDTDatum, bool> _datScaleDict;

      public GDTReuseMgr()
      {
         _featCopyDict = new Dictionary<GDTFeature, GDTFeature>();
         _featScaleDict = new Dictionary<GDTFeature, bool>();

         _datCopyDict = new Dictionary<GDTDatum, GDTDatum>();
         _datScaleDict = new Dictionary<GDTDatum, bool>();
      }

      public GDTFeature GetFeatureCopy(GDTFeature origFeat)
      {
         // TryGetValue leaves copyFeat null when origFeat was never registered.
         _featCopyDict.TryGetValue(origFeat, out var copyFeat);
         return copyFeat;
      }
      public void RegisterFeatureCopy(GDTFeature origFeat, GDTFeature featCopy)
      {
         _featCopyDict[origFeat] = featCopy;
      }
      public bool IsFeatureScaled(GDTFeature feat)
      {
         // An unknown feature yields false, the default bool.
         _featScaleDict.TryGetValue(feat, out var isScaled);
         return isScaled;
      }
      public void MarkFeatureAsScaled(GDTFeature feat)
      {
         _featScaleDict[feat] = true;
      }
      public GDTDatum GetDatumCopy(GDTDatum origDat)
      {
         _datCopyDict.TryGetValue(origDat, out var copyDat);
         return copyDat;
      }
      public void RegisterDatumCopy(GDTDatum origDat, GDTDatum datCopy)
      {
         _datCopyDict[origDat] = datCopy;
      }
      public bool IsDatumScaled(GDTDatum dat)
      {
         _datScaleDict.TryGetValue(dat, out var isScaled);
         return isScaled;
      }
      public void MarkDatumAsScaled(GDTDatum dat)
      {
         _datScaleDict[dat] = true;
      }

   }

}
