using System;
using System.Collections.Generic;

using ZalviRio.TGeo;
using ZalviRio.Math;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.Feature;
using ZalviRio.General;

namespace ZalviRio.Cloud {
		#region enumérations
		/// <summary>
		/// Options d'ajustement d'un cône
		/// </summary>
		public enum MBestConeForce {
			/// <summary>
			/// Algorithme non contraint
			/// </summary>
			CN_NO_FORCE = 0,
			/// <summary>
			/// L'axe du cône a le vecteur imposé
			/// </summary>
			CN_FORCE_AXIS_VECTOR = (1 << (0)),
			/// <summary>
			/// L'axe du cône est imposé (vecteur + point)
			/// </summary>
			CN_FORCE_AXIS_LOCATION = (1 << (1)),
			/// <summary>
			/// Le diamètre en haut ou en bas est imposé
			/// </summary>
			CN_FORCE_DIAMETRE_AT_AXIS_LOCATION = (1 << (2)),
			/// <summary>
			/// L'angle d'ouverture est imposé
			/// </summary>
			CN_FORCE_APEX_ANGLE = (1 << (3))
		}


		/// <summary>
		/// Définit les options d'un ajustement de rectangle par moindres carrés
		/// </summary>
		public enum MBestRectangleForce {
			/// <summary>
			/// Aucune contrainte
			/// </summary>
			NO_FORCE = 0,
			/// <summary>
			/// Force le vecteur normal du rectangle 
			/// </summary>
			FORCE_NORMAL = (1 << (0)),
			/// <summary>
			/// Force le plan contenant le rectangle (défini par son vecteur normal et
			/// un point)
			/// </summary>
			FORCE_PLANE = (1 << (1)),
			/// <summary>
			/// Force le vecteur direction principale du rectangle.
			/// Le vecteur de direction du rectangle est le vecteur optimal par moindre carré
			/// et exprimé dans le plan 
			/// </summary>
			FORCE_MAIN_DIRECTION = (1 << (2)),
			/// <summary>
			/// Force le première dimension du rectangle 
			/// </summary>
			FORCE_LENGTH = (1 << (3)),
			/// <summary>
			/// Force la seconde dimension du rectangle 
			/// </summary>
			FORCE_WIDTH = (1 << (4)),
			/// <summary>
			/// Force la première dimension = seconde dimension
			/// </summary>
			FORCE_SQUARE = (1 << (5)),
			/// <summary>
			/// Force le plan contenant le rectangle = le plan optimal par 
			/// moindre carré de ce rectangle
			/// </summary>
			FORCE_IN_BEST_PLANE = (1 << (6)),
			/// <summary>
			/// Force le centre du rectangle.
			/// </summary>
		    FORCE_CENTER = (1 << (7)),
		    EXTEND_MINIMIZE_BOUNDARY = (1 << (8)),
		}

		/// <summary>
		/// Definit les options d'un ajustement de rond oblong par moindres carres
		/// </summary>
		public enum MBestRoundSlotForce {
			/// <summary>
			/// Aucun forçage : un normal, un plan par moindres carrés
			/// </summary>
			RS_NO_FORCE = 0,
			/// <summary>
			/// force le vecteur 'normal' 
			/// </summary>
			RS_FORCE_NORMAL = (1 << (0)),
			/// <summary>
			/// force le plan contenant le rectangle
			/// </summary>
			RS_FORCE_PLANE = (1 << (1)),
			/// <summary>
			/// force le vecteur 'main direction'
			/// </summary>
			RS_FORCE_MAIN_DIRECTION = (1 << (2)),
			/// <summary>
			/// Force la longueur
			/// </summary>
			RS_FORCE_LENGTH = (1 << (3)),
			/// <summary>
			/// Force la largeur
			/// </summary>
			RS_FORCE_WIDTH = (1 << (4)),
			/// <summary>
			/// Force le plan contenant le rectangle = le plan optimal par 
			/// moindre carré de ce rectangle
			/// </summary>
			RS_FORCE_IN_BEST_PLANE = (1 << (6)),
			/// <summary>
			/// Force le centre du rectangle.
			/// </summary>
		    RS_FORCE_CENTER = (1 << (7)),
		    EXTEND_MINIMIZE_BOUNDARY = (1 << (8)),
		}


		#endregion



		/// <summary>
		/// Interface de la classe des nuages de points.
		/// </summary>
		public interface IMGCloud : IMGComp, IWrapper {
			/// <summary>
			/// Applique une matrice de transformation aux points.
			/// </summary>
			void Transform(IMMatrix3x4 MatToMult);

			/// <summary>
			/// Translation.
			/// </summary>
			void Translate(MGVectorT<double> VectorToAdd);

			/// <summary>
			/// Retourne le type.
			/// </summary>
			int GetType();

			/// <summary>
			/// Retourne si il contient des couleurs.
			/// </summary>
			bool HasColor();

			/// <summary>
			/// Retourne si il contient les annotations d analyze2inspec.
			/// </summary>
			bool HasInspection();


			/// <summary>
			/// Retourne le nom d'un fichier.
			/// </summary>
			string fileName();

			/// <summary>
			/// Modifie le nom d'un fichier.
			/// </summary>
			void SetFileName(string iTheFileName);

			/// <summary>
			/// Ouvre un fichier dans le nuage.
			/// </summary>
			void OpenCloudFile();

			/// <summary>
			/// Ferme un fichier dans le nuage.
			/// </summary>
			void CloseCloudFile();




			/// <summary>
			/// Retourne le centre de gravit.
			/// </summary>
			MGPointT<double> GetCenterPoint();

			/// <summary>
			/// Retourne le centre de gravit.
			/// </summary>
			short GetCentroid(ref MGPointT<double> Centroid);

			/// <summary>
			/// Retourne la distance moyenne entre tous les points du nuage.
			/// </summary>
			float GetMeanDistance();

			/// <summary>
			/// Retourne le vecteur de direction moyen à partir de tous les points du nuage.
			/// </summary>
			MGVectorT<double> GetAverageScanningDirection();

			/// <summary>
			/// Modifie la scan direction associée au nuage.
			/// </summary>
			void SetScanningDirection(MGVectorT<double> iScanningDirection);

			/// <summary>
			/// Calcule les normales associées aux points du nuage.
			/// </summary>
			int ComputePointNormals(
				float iNeighborhoodSearchRadius = 0.0f,
				int iOptionMask = 0,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Retourne la dimension maximale du nuage.
			/// </summary>
			double GetMaxDimension();

			/// <summary>
			/// Retourne le point minimal du nuage.
			/// </summary>
			MGPointT<double> GetLowerPoint();

			/// <summary>
			/// Retourne le point maximal du nuage.
			/// </summary>
			MGPointT<double> GetUpperPoint();
			
			/// <summary>
			/// Concatene le nuage passe en parametre a la suite du nuage.
			/// </summary>
			bool Append(IMGCloud CloudToAppend, ProgressDelegate iThermo = null, int Mode = 2);
			
			/// <summary>
			/// Empty the cloud.
			/// </summary>
			void Empty();

			/// <summary>
			/// Get the number of points.
			/// </summary>
			MULongIndex GetNumber();

			/// <summary>
			/// Get the minimum value of the extra data double.
			/// </summary>
			float GetValMin();

			/// <summary>
			/// Get the maximum value of the extra data double.
			/// </summary>
			float GetValMax();

			/// <summary>
			/// Get the min & max extra data double range.
			/// </summary>
			int GetGradientRange(ref float oValMin, ref float oValMax);

			/// <summary>
			/// Get the min & max extra data double range.
			/// </summary>
			/// <param name="iRecompute">Recompute the ValMin and ValMax</param>
			int GetGradientRange(ref float oValMin, ref float oValMax, bool iRecompute = false);

			/// <summary>
			/// Get the min & max extra data double range, within a specified range.
			/// </summary>
			int GetGradientRangeWithin(ref float oValMin, ref float oValMax, float iRangeMin, float iRangeMax);

			/// <summary>
			/// Destruction de l'attribut ayant pour nom le champ passe en parametre
			/// </summary>
			bool RemoveExtraData( string iName );


			/// <summary>
			/// Check if each point of the cloud has its scanning direction properly defined.
			/// </summary>
			bool IsScanningDirectionDefinedOnAllPoints();

			/// <summary>
			/// Check if each point of the cloud has an extra data double with the specified name.
			/// </summary>
			bool IsExtraDataDefinedOnAllPoints( string iExtraDataName );

			/// <summary>
			/// Change the color of each points of the cloud.
			/// </summary>
			void SetColor(
				float iRed,
				float iGreen,
				float iBlue,
				bool iOverWrite);

			/// <summary>
			/// Compute the inertia matrix.
			/// </summary>
			IMMatrix3x3 GetInertia(MGPointT<double>? oCentroid);

			/// <summary>
			/// Compute the 'radius'-neighborhood around each point of the cloud and
			/// compute the estimative gaussian curvature and keep it as extra data
			/// double per point.
			/// </summary>
			short ComputeCurvature(double iNeighborhoodRadius = 0.0, ProgressDelegate iThermo = null);

			/// <summary>
			/// Enable the cloud to be shared by several threads in Reading or in Writing.
			/// This function should be owned by the thread that has create the instance and
			/// should be called only once, just after the instance creation.
			/// </summary>
			void SetThreadSafe();


			/// <summary>
			/// Enable the cloud to be shared and modified by several threads in Writing
			/// This function should be owned by the thread that has create the instance and
			/// should be called only once, just after the instance creation.
			/// </summary>
			void SetThreadSafe(string iExtraDataLabel);


			/// <summary>
			/// Sort the point depending on their positions.
			/// </summary>
			void Sort();

			/// <summary>
			/// Projete le nuage de points selon la direction passee en argument.
			/// </summary>
			int ProjectOnPoly(
				IMGPolyhedron iProjPoly,
				IMGCloud oCloudResult,
				ProgressDelegate iThermo,
				out string oExceptionMessage,
				MGVectorT<double>? iProjDir = null,
				MGPointT<double>? iProjOrigin = null,
				uint iOptionMask = 0);

			/// <summary>
			/// Projete le nuage de points selon la direction passee en argument.
			/// </summary>
			int ProjectOnPlane(
				MGPointT<double> iPlanePoint,
				MGVectorT<double> iPlaneNormal,
				IMGCloud oCloud,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Return the Mean distance between the points contained in a cloud and a
			/// feature (3D device).
			/// </summary>
			void ComputeDeviationsToFeature(IMGFeature iFeature);

			/// <summary>
			/// Fonction qui retourne la distance moyenne avec l'axe passee en parametre
			/// >= 0 ==> OK
			/// </summary>
			double GetMeanDist2Axis(
				MGPointT<double> iAxisPoint,
				MGVectorT<double> iAxisVector
				);

			/// <summary>
			/// Fonction qui retourne la distance moyenne avec le plan passee en parametre
			/// >= 0 ==> OK
			/// </summary>
			double GetMeanDist2Plane(
				MGPointT<double> iPlanePoint,
				MGVectorT<double> iPlaneVector,
				bool iAbsDist = true
				);

			/// <summary>
			/// Fonction qui retourne la distance moyenne avec le point passe en argument
			/// >= 0 ==> OK
			/// /< 0 ==> Impossible
			/// </summary>
			double GetMeanDist2Point(MGPointT<double> iPoint);

			/// <summary>
			/// Fonction qui retourne la distance moyenne avec les points du cone passe en argument
			/// </summary>
			double GetMeanDist2Cone(IMFCone iCone);

			/// <summary>
			/// Lecture du fichier de points au format ESRI.
			/// </summary>    
			int LoadCloudESRI(string iSourceFileName);

			/// <summary>
			/// Chargement d'un fichier texte.
			/// </summary>
			void LoadCloudAscii(
				string iSourceFileName,
				ProgressDelegate iThermo = null,
				uint iNbPtToKeep = 0,
				string iFormat = null,
				uint iOptions = 1);

			/// <summary>
			/// Chargement d'un fichier de points au format de la CSLM.
			/// </summary>
			void LoadCloudCSLM(
				string iSourceFileName,
				ushort iSeparator = 44,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Chargment d'un fichier de points Moirafmt ou Bpt Brut, fmt .3PI ou matl Moirage.
			/// </summary>
			void LoadCloud3PI(
				string SourceFileName,
				ProgressDelegate iThermo = null,
				int iTransfo = 0);

			/// <summary>
			/// Charge un fichier STL sous forme de nuage.
			/// </summary>
			void LoadCloudSTL(
				string iSourceFileName,
				ProgressDelegate iThermo = null,
				int iOptionMask = 0);

			/// <summary>
			/// Chargement d'un fichier PLY.
			/// </summary>
			void LoadCloudPLY(
				string iPlyFileName,
				ProgressDelegate iThermo = null,
				uint iNbPtToKeep = 0);

			/// <summary>
			/// Chargement d'un nuage de points au format de la CSLM.
			/// </summary>
			void LoadCloudSWL(string Filename);

			/// <summary>
			/// Chargement du fichier de points au format 'raw'.
			/// </summary>
			void LoadCloudRaw(string iFilename);

			/// <summary>
			/// Lecture du fichier de points ASCII ISO.
			/// </summary>
			void LoadCloudIso(string iIsoSourceFileToRead);

			/// <summary>
			/// Charge un fichier .nsd sous forme de nuage.
			/// </summary>
			void LoadCloudNSD(
				string iFileName,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Lecture du fichier de points au format Romer.
			/// </summary>
			void LoadCloudDmis(string iRomerSourceFileToRead);

			/// <summary>
			/// Chargement du fichier de points au format Psl3d (de Live Nx ou AlrinorGeoFlex).
			/// </summary>
			int LoadCloudPsl(
				string iFilename,
				ProgressDelegate iThermo = null,
				uint NbPtToKeep = 0,
				uint iOptions = 1);

			/// <summary>
			/// Sauvegarde du nuage de points au format 'nsd'.
			/// </summary>
			int SaveNSD(string iFileName, ProgressDelegate iThermo = null);

			/// <summary>
			/// Sauvegarde du nuage de points dans un fichier texte ascii.
			/// </summary>
			int SaveAscii(
				string iFileName,
				ushort iSeparator = 32,
				ProgressDelegate iThermo = null,
				int iOptionMask = 0,
				string iFormat = null);

			/// <summary>
			/// Sauvegarde le nuage de points sous forme d'une bibliotheque iges de MultiMedia.
			/// </summary>
			short SaveIges(
				string iIgesFileName,
				int iUnitCode,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Sauvegarde au format Surphaser pts.
			/// </summary>
			int SavePts(
				string iFileName,
				short iAppend,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Sauvegarde au format ptx.
			/// </summary>
			int SavePtx(
				string iFileName,
				short iAppend,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Sauvegarde aux format Dmis Romer.
			/// </summary>
			int SaveDmis(
				string iFileName,
				string iCloudName,
				short iAppend,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection du premier point dans le nuage de points a moins d'une distance iDistance appartenant a une ligne iClosedContour.
			/// Retourne 0 si aucun point trouvé, 1 si un point trouve.
			/// </summary>
			short IsPointCloseTo(float iDistance, MGPointT<double> iPoint);

			/// <summary>
			/// Netttoyage d'une fenetre dans le nuage de points.
			/// </summary>
			int WindowClean(
				IMGMultiLine iClosedContour,
				bool iInside,
				MGVectorT<double> iViewDirection,
				IMGCloud iDestinationCloud,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Nettoyage d'une boite dans le nuage de points.
			/// </summary>
			int BoxClean(
				IMGMultiLine iClosedContour,
				bool iInside,
				MGVectorT<double> iViewDirection,
				MGPointT<double>? iPntFirstPlane,
				MGPointT<double>? iPntSecondPlane,
				IMGCloud iDestinationCloud,
				ProgressDelegate iThermo = null,
				MGPointT<double>? iCameraPoint = null);			
			
						
			
			/// <summary>
			/// Retourne le nombre de data portions contenant la donnee EDATA_SPLIT.
			/// </summary>
			uint GetSplitEDataPartNumber();

			/// <summary>
			/// Retourne les couleurs des data portions contenant la donnee EDATA_SPLIT.
			/// </summary>
			uint GetSplitEDataColorTypes();

			/// <summary>
			/// Fonction qui recupere le nombre de points et le point moyen contenu
			/// dans une sphere de centre et dont le rayon est donnes en parametre.
			/// </summary>
			MULongIndex GetPointAvr(
				MGPointT<double> iCenter,
				double iRadius,
				ref MGPointT<double> oAveragePt,
				IMGCloud oSelectedPoints);

			/// <summary>
			/// Recherche du point le plus proche dans le nuage de points d'un point
			/// Note : Fonction incompatible avec les bases de donnees
			/// </summary>
			short GetClosestPoint(
				MGPointT<double> iInputPt,
				ref MGPointT<double> oClosestPt,
				MGPointT<double>? iCenterPt = null,
				float iDist = 0.0f,
				MULongIndex? oIndexOfPoint = null);

			/// <summary>
			/// Recherche du point le plus proche dans le nuage de points d'un point
			/// en privilegiant une direction passee en parametre.
			/// iVectorToRespect : vecteur normal de reference pour la recherche des points
			/// du nuage.
			/// iCosValue : |cos(Angle(iVectorToRespect, Normal_au_point))|
			/// oPseudoNormal : Vecteur de la normale du point le plus proche retourne
			/// Note : Fonction incompatible avec les bases de données
			/// </summary>
			short GetClosestPoint(
				MGPointT<double> iInputPt,
				ref MGPointT<double> oClosestPt,
				MGVectorT<double> iVectorToRespect,
				float iCosValue = 0.0f,
				MGVectorT<double>? oPseudoNormal = null,
				float iDist = 0.0f,
				MULongIndex? oIndexOfPoint = null);

			/// <summary>
			/// Fonction qui retourne le point le plus haut du nuage, dans une direction donnee.
			/// </summary>
			short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);

			/// <summary>
			/// Projection other than perpendicular, de PointToProject sur le nuage.
			/// iProjDir = Direction de projection a utiliser.
			/// iAperture = Angle max entre normale du point a projeter et normale des points du nuage.
			/// ie iCosMinValue=cos(Angle_Max_Accepte)
			/// oPointResult = Point resultant de la projection.
			/// O < iCosMinValue < 1
			/// Les bits pour iBitMask :
			/// #	define PROJ_NEAREST						0X00010000L
			/// #	define PROJ_NO_NORMAL_GROUP					0X00040000L
			/// #	define PROJ_NORMAL_GROUP_TETA_PHI			0X00080000L
			/// #	define PROJ_GET_POINT_COS_VALUE_CONDITION	0X00100000L
			/// Ion vous en tenir au premier bit donc mettez 0 ou 0X00010000L
			/// Pour utiliser iCosMinValue il faut prendre la valeur 3
			/// Note : Fonction incompatible avec les bases de données car appel GetClosestPoint
			/// </summary>
			short GetProjPoint(
				MGPointT<double> iPointToProject,
				MGVectorT<double> iProjDir,
				float iAperture,
				ref MGPointT<double> oPointResult,
				int iBitMask,
				float iCosMinValue = 2.0f);

			/// <summary>
			/// Projection point sur le nuage de points.
			/// </summary>
			int ProjectPoint(
				MGPointT<double> iPointToProj,
				ref MGPointT<double> oProjPoint,
				double iSqDistMax,
				MGVectorT<double>? iPointToProjNormal = null,
				bool iIsNormalOriented = true,
				double iMaxCosVal = 0.0);

			/// <summary>
			/// Comparaison d'un nuage de points avec un polyhedre.
			/// Le fait de vouloir obtenir le nuage comparé en sortie consomme beaucoup de ressources.
			/// </summary>
			IMGCloud CompareInspectWithMesh(
				IMGPolyhedron ipMeshForInspection,
				float iDistMax,
				int iProjMask = 0,
				ProgressDelegate ipThermo = null,
				IMGCloud opRefCloud = null,
				IMGCloud opDepCloud = null,
				int iOption = 5,
				MGVectorT<double>? ipDirection = null,
				double iMaxCosVal = -2.0);

			/// <summary>
			/// Division des points en fonction d'une feature.
			/// </summary>
			int AddPointsInOutFeature(
				IMGFeature iFeatureType,
				double iTolerance,
				IMGCloud oInsidePoints,
				IMGCloud oOutsidePoints);

			/// <summary>
			/// Find the points that are inside and outside a box defined by a lower
			/// point, an upper point, and a tolerance.
			/// </summary>
			int AddPointsInOutBox(
				MGPointT<double> iLowerPoint,
				MGPointT<double> iUpperPoint,
				IMGCloud oInsidePoints,
				IMGCloud oOutsidePoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Find the points that are inside and outside a polyhedron using a
			/// tolerance.
			/// </summary>
			int SeparatePointWithMesh(
				IMGPolyhedron iPoly,
				double iTolerance,
				IMGCloud oInsidePoints,
				IMGCloud oOutsidePoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Find the points that have the given normal.
			/// </summary>
			int SeparateCloudWithPointsHavingSimilarNormal(
				MGVectorT<double> iNormal,
				bool iSignedNormal,
				double iAllowedDeviationAngle,
				IMGCloud oCloudWithCompatiblePoints,
				IMGCloud oCloudWithNotCompatiblePoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Separate the points that have a normal close to the received one.
			/// The separation are done from a given point of view is a cone.
			/// </summary>
			int SeparateCloudWithPointsHavingNormalPointingToPosition(
				MGPointT<double> m_PositionToPointTo,
				MGVectorT<double> iNormal,
				bool iSignedNormal,
				double iAllowedDeviationAngle,
				IMGCloud oCloudWithCompatiblePoints,
				IMGCloud oCloudWithNotCompatiblePoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Separate points using the previously computed local normals and an angle
			/// as parameter.
			/// A normal cone is computed for each point and points are separated
			/// according to that cone.
			/// </summary>
			int CleanWithObjectOrientation(
				IMGComp iComp,
				IMGCloud CleanPoints,
				IMGCloud BadPoints,
				int iOptions = 0,
				double iAngle = 90.0,
				double Tolerance = -1.0,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Separate points using the previously computed local normals and an angle
			/// as parameter.
			/// A normal cone is computed for each point and points are separated
			/// according to that cone.
			/// This method is old and isn't used now. It remains for compatibility.
			/// See CleanWithObjectOrientation method.
			/// </summary>
			int CleanWithLocalNormal(
				double iAngle,
				IMGCloud oCleanPoints,
				IMGCloud oBadPoints,
				ProgressDelegate iThermo = null);


			/// <summary>
			/// Separation d'un nuage par rapport a un multidim.
			/// </summary>
			int SeparatePointWithMultiline(
				IMGMultiLine iMulti,
				double iTolerance,
				IMGCloud oInsidePoints,
				IMGCloud oOutsidePoints,
				MGVectorT<double>? iSelectionDir = null,
				MGPointT<double>? iCameraPoint = null,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Separation d'un nuage de points avec le contour externe du dimultidim.
			/// </summary>
			int SeparatePointWithExtIntMultiline(
				IMGMultiLine iExternBoundary,
				IList<IMGMultiLine> iInternBoundary,
				IMGCloud oInsidePoints,
				IMGCloud oOutsidePoints,
				ProgressDelegate iThermo = null);



			/// <summary>
			/// Adding a point and checking density.
			/// Mode = 0 -> Check the density with one marge around pixel bordel
			/// Mode = 1 -> Check the numer of points in the square
			/// Mode = 2 -> Check the density with adding point (only one maximum) in the adjacent pixel as PtDouble
			/// Output
			/// ioPtChange = 0 -> No changes in the density
			/// ioPtChange = 1 -> Adding of 1 point when Mode=2 || CountNb is full in Mode=1
			/// ioPtchange = 2 -> Adding of 2 points when Mode=2
			/// </summary>
			int AddPointInDensity(
				MGPointT<double> PtDouble,
				ref int PtChange,
				int Mode = 2,
				bool iApplyLargeCoordinatesOffset = true);

			/// <summary>
			/// Adding stripe in the memory.
			/// Mode = 0 -> One stripe per cloud
			/// Mode = 1 -> One patch per cloud
			/// Mode = 2 -> One stripe per patch
			/// Option = 0 ==> normal (all right)
			/// Option = 1 ==> Stripe is already done so neither creating or orientating (Only updating)
			/// </summary>
			int AddStripe(
				double[] iPoints,
				int iNbPoints,
				int iMode = 2,
				bool iApplyLargeCoordinatesOffset = true,
				int iOption = 0);

			/// <summary>
			/// Recalcul de tous les attributs du nuage en interne.
			/// </summary>
			int Purge();

			/// <summary>
			/// Ajout d'un point dans la memoire (sans affichage il faut prendre la commande PythTransform ou refreshWindows pour afficher
			/// </summary>
			void AddPointInMemory(MGPointT<double> PtDouble);

			/// <summary>
			/// Si aucun point ou betw min et max = 1 il faut l'appeler avant.
			/// </summary>
			bool Compact(bool iIgnoreMemoryGain = false);
			
			/// <summary>
			/// Get the Memory to gain once Compacted the cloud
			/// </summary>
			MULongIndex MemoryGainedIfCompacted();

			/// <summary>
			/// To disable the Optim Struct used for fast using any neighboor-function(ie NormalTable...GetSize, NormalTableReset...)
			/// </summary>
			void OptimStructDisable();

			/// <summary>
			/// Retourne l'etat du nuage : Adding Point ou Betw Min and Max
			/// </summary>
			int GetOptimStructState();

			/// <summary>
			/// Verifie si la densite en chaque point est Ok.
			/// Retourne :
			/// 0 Densité OK
			/// 1 Un nuage avec la densite trop forte
			/// 2 Un nuage avec la densitee trop faible
			/// 3 Un nuage avec la densite trop faible et un avec la densite trop forte
			/// </summary>
			short DensityCheck(
				double iSquareBorderSize,
				int iNbPointPerSquare = 10,
				IMGCloud oLowerDensity = null,
				IMGCloud oHigherDensity = null,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Create a table of normals stored in memory using a parallel plane grid.
			/// iDensity corresponds to the square edge of each cell of the grid (min 0.5 mm).
			/// </summary>
			void NormalTableCreate(
				double iDensity,
				MTokenParam<short> iFinishImmediately = null,
				int iMaskOption = 0);
			
			/// <summary>
			/// Returns the size(s) of the most recently created normal table.
			/// </summary>
			double NormalTableGetSize( bool iOption = true );
			
			/// <summary>
			/// Oriente all normales vers le point d'observation.
			/// </summary>
			void NormalTableOrient();

			/// <summary>
			/// Delete the table of normals stored in memory.
			/// </summary>
			void NormalTableReset();

			/// <summary>
			/// Compute a polyhedron from the normal cloud of points.
			/// The normal cloud has to be previously computed.
			/// </summary>
			IMGPolyhedron NormalTableGetPoly(
				ProgressDelegate iThermo = null,
				double iTargetGridSize = 0.0,
				double iMaxLenghtEdge = 0.0,
				double iDeviationError = 0.0);


			/// <summary>
			/// Retourne le nuage de points de la Normal Table MSensor.
			/// </summary>
			int NormalTableGetCloud(IMGCloud outCloud);


			/// <summary>
			/// Init the Pixel coverage for applying Noise Reduction over Pixel coverage.
			/// </summary>
			int NoiseReductionInit(ProgressDelegate iThermo);

			/// <summary>
			/// Split the cloud in function of the nb of 'coverage' of each point.
			/// </summary>
			int NoiseReductionSplit(
				uint Threshold,
				IMGCloud GoodPoints,
				IMGCloud BadPoints);


			/// <summary>
			/// Reduction de bruit Inspection par rapport a un polyedre.
			/// </summary>
			int InspectionValuesSplit(
				float iLowerIntensity,
				float iUpperIntensity,
				IMGCloud oGoodPoints,
				IMGCloud oBadPoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Recherche automatique du centre d'une target circulaire à partir d'un point cliqué.
			/// </summary>
			short ExtractTargetCenter(
				MGPointT<double> iClickedPoint,
				double iDiameter,
				ref MGPointT<double> oTargetCenter,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Recherche automatique du centre d'une target circulaire.
			/// </summary>
			short ExtractCircularTarget(
				MGPointT<double> iSeedPoint,
				double iSearchDiameter,
				ref MGPointT<double> oTargetCenter);

			/// <summary>
			/// Detection automatique du plan optimal du nuage.
			/// </summary>
			// Prototype without displaying plane
			int BestPlane(
				ref MGPointT<double> oAveragePoint,
				ref MGVectorT<double> oNormalVector,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection automatique du plan optimal du nuage.
			/// </summary>
			// New Prototype
			int BestPlane(
				uint iNbPointElim,
				ref MGPointT<double> oAveragePoint,
				ref MGVectorT<double> oNormalVector,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGMultiLine oPlaneMulti2,
				IMGCloud oWorstPoints,
				IMGCloud oBestPoints,
				uint iForce = 0,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection automatique du rectangle optimal du nuage au plan et au rectangle entres.
			/// </summary>
			// New Prototype
			int BestRectangle(
				uint iNbPointElim,
				MBestRectangleForce iForce,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGCloud oWorstPoints = null,
				IMGCloud oBestPoints = null,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection automatique du rectangle optimal du nuage.
			/// </summary>
			// Prototype without displaying rectangle
			int BestRectangle(
				uint iForce,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection du rond oblong optimal du nuage au plan et au round slot entres.
			/// </summary>
			int BestRoundSlot(
				uint iNbPointElim,
				MBestRoundSlotForce iForce,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGCloud oWorstPoints = null,
				IMGCloud oBestPoints = null,
				ProgressDelegate iThermo = null,
				bool areEdgePoints = false);

			/// <summary>
			/// Detection du rond oblong optimal du nuage.
			/// </summary>
			// Prototype without displaying RoundSlot
			int BestRoundSlot(
				MBestRoundSlotForce iForce,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				ProgressDelegate iThermo = null,
				bool iAreEdgePoints = false);

			/// <summary>
			/// Detecion Optimal du N different polygon du nuague avec les caracterisitcs entrée.
			/// </summary>
			int BestN_Polygon(
				uint iNbPointElim,
				uint iForce,
				ulong iNumberOfSides,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGCloud oWorstPoints = null,
				IMGCloud oBestPoints = null,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detecion Optimal du N different polygon du nuague avec les caracterisitcs entrée.
			/// </summary>
			int BestN_Polygon(
				uint iForce,
				ulong iNumberOfSides,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection du meilleur cylindre oblong du nuage.
			/// </summary>
			int BestOblongCylinder(
				uint iForce,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormal,
				ref MGVectorT<double> ioMainDirection,
				ref double ioLength,
				ref double ioWidth,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection du meilleur cone du nuage.
			/// </summary>
			int BestCone(
				uint iForce,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioAxis,
				ref double ioRadiusAtBase,
				ref double ioHalfApexAngleRad,
				ref double oLength,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				ProgressDelegate iThermo = null,
				uint iNbPointElim = 0,
				IMGCloud oWorstPoints = null,
				IMGCloud oBestPoints = null);

			/// <summary>
			/// Detection automatique du cercle optimal du nuage.
			/// </summary>
			int BestCircle(
				uint iNbPointElim,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormalVector,
				ref double ioRadius,
				uint iForce,
				bool iForcePlane,
				ref float oDistWorstPoint,
				ref float oTheStandardDeviation,
				IMGMultiLine oPlaneMulti,
				IMGCloud oWorstPoints,
				IMGCloud oBestPoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection du cercle partiel interieur optimal du nuage.
			/// </summary>
			short BestCircleInner(
				uint iNbPointElim,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormalVector,
				ref double ioRadius,
				uint iForce,
				bool iForcePlane,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGMultiLine oPlaneMulti,
				IMGCloud oWorstPoints,
				IMGCloud oBestPoints);

			/// <summary>
			/// Detection du cercle partiel exterieur optimal du nuage.
			/// </summary>
			short BestCircleOuter(
				uint iNbPointElim,
				ref MGPointT<double> ioCenter,
				ref MGVectorT<double> ioNormalVector,
				ref double ioRadius,
				uint iForce,
				bool iForcePlane,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGMultiLine oPlaneMulti,
				IMGCloud oWorstPoints,
				IMGCloud oBestPoints);


			/// <summary>
			/// Detection du meilleur cylindre optimal du nuage.
			/// </summary>
			int BestCylinder(
				uint iForce,
				ref MGPointT<double> ioCenter1,
				ref MGPointT<double> ioCenter2,
				ref double ioRadius,
				IMGMultiLine oCylMulti,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Detection du meilleur cylindre iNbPointElim ecartes optimal du nuage.
			/// </summary>
			int BestCylinder(
				uint iNbPointElim,
				uint iForce,
				ref MGPointT<double> ioCenter1,
				ref MGPointT<double> ioCenter2,
				ref double ioRadius,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGMultiLine oCylMulti,
				IMGCloud oWorstPoints,
				IMGCloud oBestPoints,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Extraction automatique d'un plan contenu dans le nuage.
			/// </summary>
			int ExtractPlane(
				float iTolerance,
				MGPointT<double>[] iSeedPoint,
				uint iForce,
				ref MGPointT<double> oPtPlane,
				ref MGVectorT<double> oNormalVector,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGCloud oExtractedCloud,
				IMGMultiLine oPlaneMulti,
				ProgressDelegate iThermo,
				out string oExceptionMessage,
				IMGCloud oCloudWithoutExtractedPts = null,
				float iMaxCosVal = 0.0f);

			/// <summary>
			/// Extraction d'un cylindre contenu dans le nuage.
			/// </summary>
			int ExtractCylinder(
				float iTolerance,
				MGPointT<double>[] iSeedPoint,
				uint iForce,
				ref MGPointT<double> ioCenter1,
				ref MGPointT<double> ioCenter2,
				ref double ioRadius,
				ref float oDistWorstPoint,
				ref float oStandardDeviation,
				IMGCloud oExtractedCloud,
				IMGMultiLine oCylMulti,
				ProgressDelegate iThermo = null,
				IMGCloud oCloudWithoutExtractedPts = null);


			/// <summary>
			/// Extraction d'une sphere contenu dans le nuage.
			/// </summary>
			int ExtractSphere(
				float iTolerance,
				MGPointT<double>[] iSeedPoints,
				uint iForce,
				ref MGPointT<double> ioCenter,
				ref double ioRadius,
				ref float oDistWorstPoint,
				ref float _oStandardDeviation,
				IMGCloud oExtractedCloud,
				IMGMultiLine oSphereMulti,
				ProgressDelegate iThermo = null,
				IMGCloud oCloudWithoutExtractedPts = null);


			/// <summary>
			/// Chainage
			/// </summary>
			IList<IMGMultiLine> Chain(
				int iClose,
				float iAccuracy = 0.0f,
				bool iCal3D = true,
				short iOptim = 0,
				float iChainingDist = 0.0f,
				ProgressDelegate iThermo = null);


			/// <summary>
			/// Sectionnement par plans parallels.
			/// </summary>
			IList<IMGMultiLine> SectionPlane(
				MGVectorT<double> iNormalVectorOfThePlanes,
				MGPointT<double> iPointOnTheFirstPlane,
				int iNumberOfParallelPlanes,
				double iDistanceBeetweenParallelPlanes,
				int iMinClosedLine,
				int iMinUnclosedLine,
				float iPlaneThickness,
				float iChainingDist,
				bool iNoiseReduction,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Reduction d'un nuage de points pour obtenir iNumberOfPoint points.
			/// </summary>
			int Reduce(
				uint iNumberOfPoint,
				IMGCloud oOutCloud,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Reduction du nuage de points (ecrase l'actuel).
			/// </summary>
			int Reduce(
				uint iNumberOfPoint,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Determine le nombre de points et la taille de grille
			/// pour la reduction du nuage.
			/// </summary>
			int GetGridSize(
				ref uint ioNumberOfPoint,
				ref float oGrid);

			/// <summary>
			/// Reduce the cloud depending on min and max value.
			/// </summary>
			int ReduceBest(
				float iMiniAverageDist,
				float iMaxAverageDist,
				IMGCloud oOutCloud,
				ProgressDelegate iThermo);

			/// <summary>
			/// Retourne la liste des patchs contenus dans le nuage de points.
			/// iOption = 0 -> Normal
			/// iOption = 1 -> Prise en compte des TransRotatMatrix (Rotat A Appliquer)
			/// iOption = 2 -> Check de la direction Arrière.
			/// </summary>
			int ExplodeByPatch(
				IList<IMGCloud> oCloudResult,
				int iOption,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Pareil que avant sauf que l'on explose par rapport aux stripe.
			/// </summary>
			int ExplodeWithScanPos(
				IList<IMGCloud> oCloudResult,
				int iOption,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Filtre le nuage de points en fonction de l'orientation supposee des stripes.
			/// </summary>
			int FilterWithScanDir(
				double iAngleInDegTreshold,
				int iOption,
				uint iStartIndexFilter = 0,
				uint iEndIndexFilter = 0,
				IMGCloud oRejectedPoints = null,
				ProgressDelegate iThermo = null);

			/// <summary>
			/// Indique si une direction de scan est definie pour tous les patches.
			/// </summary>
			bool IsScanningDirectionDefinedInPatch(
				bool iDefinedOnAllPatches = true);

			/// <summary>
			/// Indique si position de scan est definie pour tous les patches.
			/// </summary>
			bool IsScanningPositionDefinedInPatch(
				bool iDefinedOnAllPatches = true);

			/// <summary>
			/// Creation d'une nouvelle stripe
			/// </summary>
			bool NewStripe(
				string iName,
				MGVectorT<double> iOrientation,
				MGPointT<double>? iPosition = null);

			/// <summary>
			/// Creation d'un nouveau patch
			/// </summary>
			bool NewPatch(
				ulong iUID,
				MGPointT<double>? iScannerPosition = null,
				MGVectorT<double>? iScannerOrientation = null);

		}







	/// <summary>
	/// Interface des iterateurs de points.
	/// </summary>
	/// <remarks>
	/// Utilise l'implementation d'un Pimpl, cette classe necessiterait d'utiliser un
	/// pointeur intelligent car ce n'est pas une implementation ownee par InSpector.dll
	/// (PimplIterator*).
	/// </remarks>
	public interface IMGCloudIterator : IWrapper {
		/// <summary>
		/// Reinitialiser l'iterateur sur un point donne.
		/// </summary>
		bool Reset(MULongIndex iPointIndex);

		/// <summary>
		/// Parcourir le nuage avec un pas donne.
		/// </summary>
		bool Increment(MULongIndex iIncrement);

		/// <summary>        
		/// Aller au point suivant.
		/// </summary>
		bool Increment();

		/// <summary>
		/// Retourne la coordonnee du point pointe.
		/// </summary>
		MGPointT<double> PointCoord();


		/// <summary>
		/// Calcule la normale estimee pour un point.
		/// </summary>
		short GetEstimatedNormal(bool SmoothNormal, out MGVectorT<double> PseudoNormal);

		/// <summary>
		/// Indique si le point est valide
		/// </summary>
		bool IsValid();


		/// <summary>
		/// Retourne la direction de scan.
		/// </summary>
		bool GetScanningDirection(out MGVectorT<double> oVector);

		/// <summary>
		/// Check if it iterates a scanning direction.
		/// </summary>
		bool IteratesOnScanDir();


		/// <summary>
		/// Retourne la direction du Patch.
		/// </summary>
		bool GetPatchOrientation(out MGVectorT<double> oVector);

		/// <summary>
		/// Retourne la direction du Stripe.
		/// </summary>
		bool GetStripeOrientation(out MGVectorT<double> oVector);

		/// <summary>
		/// Returns m_CurrentIndex.
		/// </summary>
		MULongIndex GetCurrentIndex();
	}




	/// <summary>
	/// Interface de la classe statique des nuages de points.
	/// </summary>
	public interface IMGCloudStatic {
		/// <summary>
		/// Permute le contenu de deux nuages de points.
		/// </summary>
		int Swap(IMGCloud Cloud1, IMGCloud Cloud2);

		/// <summary>
		/// Modifie la limite de points maxima pour minimiser
		/// les reallocations.
		/// </summary>
		MULongIndex SetMaxNumber(MULongIndex iMaxNum);

		/// <summary>
		/// Retourne la limite maximale autorisee de points autorisee.
		/// </summary>
		MULongIndex GetMaxAllowedNumber();

		/// <summary>
		/// Charge des nuages de points.
		/// </summary>
		int LoadCloudPtx(
			string iSourceFileName,
			IList<IMGCloud> oCloudTable,
			ProgressDelegate iThermo = null,
			uint iNbPtToKeep = 0,
			uint iOptions = 1);

		/// <summary>
		/// Permet de charger les differents nuages des differents clouds du fichiers avec des nuages
		/// contenant 500Mio de points MSensor.
		/// </summary>
		int LoadCloudAlrinor(
			string iSourceFileName,
			ProgressDelegate iThermo,
			uint iNbPtToKeep, 
			IList<IMGCloud> oCloudTable,
			MULongIndex iKnownNumberOfPoint = default,
			uint iOptions = 1,
			double iInstrumentHeight = 0.0);

		/// <summary>
		/// Chargement du fichier de points au format Fls Fws.
		/// </summary>
		int LoadCloudFlsFws(
			string iSourceFileName,
			ProgressDelegate iThermo,
			uint iNbPtToKeep,
			IList<IMGCloud> oCloudTable);

		/// <summary>
		/// Compacte un ensemble de nuages.
		/// </summary>
		int Compact(
			IList<IMGCloud> iCloudsToCompact,
			ProgressDelegate ipThermo = null);

		/// <summary>
		/// Retourne la memoire pour pouvoir compacter.
		/// </summary>
		MULongIndex MemoryGainIfCompacted(
			IList<IMGCloud> iCloudsToCompact,
			IList<IMGCloud> iCloudsNotToInclude,
			MULongIndex? opUsedMemory = null);
	}


}
