using System.Collections.Generic;

using ZalviRio.TGeo;
using ZalviRio.Math;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.General;

namespace ZalviRio.Feature {
	/// <summary>
	/// Interface de la classe des features arc/cercle.
	/// </summary> 
	public interface IMFCircle : IMGFeature, IMGComp {
		/// <summary>
		/// Initialiser les attributs internes avec les donnees de base.
		/// </summary>
		void InitNull();

		/// <summary>
		/// Applique une matrice a la droite (iMatToMult) a chacun des points du
		/// cercle.
		/// </summary>
		void Transform(IMMatrix3x4 MatToMult);

		/// <summary>
		/// Initialiser les attributs internes avec les donnees fournies.
		/// </summary>
		void Init(
			MGPointT<double> iCenter,
			MGVectorT<double> iNormalDir,
			double iRadius);


		/// <summary>
		/// Retourne le perimetre du cercle.
		/// </summary>
		double GetPerimeter();

		/// <summary>
		/// Retourne la valeur du rayon du cercle.
		/// </summary>
		double GetRadius();

		/// <summary>
		/// Modifier la valeur du rayon du cercle.
		/// </summary>
		void SetRadius(double iRadius);

		/// <summary>
		/// Retourne le perimetre du cercle.
		/// </summary>
		double GetCircumference();

		/// <summary>
		/// Retourne la valeur de l'angle courant du cercle.
		/// </summary>
		double GetSweepAngle();

		/// <summary>
		/// Modifyer la valeur de l'angle courant du cercle.
		/// </summary>
		void SetSweepAngle(double _iSweepAngle);


		/// <summary>
		/// Retourne le point sur le cercle, a une distance donnee du point de depart.
		/// iLinearDist est un pourcentage de la longueur totale du cercle donc de 0 a 1.
		/// </summary>
		MGPointT<double> GetPointAt(float iLinearDist = 0.5f);

		/// <summary>
		/// Distance d'un point a un cercle.
		/// S'il est impossible de calculer la distance, elle est de -1.
		/// </summary>
		float PointDistance(
			MGPointT<double> iPoint,
			bool iCalcIn3D = true,
			MGPointT<double>? ProjPoint = null,
			MGVectorT<double>? localNormal = null);


		/// <summary>
		/// Retourne la boite encadrante du cercle 3D.
		/// </summary>
		int GetBoundingBox(
			ref MGPointT<double> TheLowerPoint,
			ref MGPointT<double> TheUpperPoint);

		/// <summary>
		/// Retourne le point le plus haut du cableau dans une direction donnee.
		/// </summary>
		short GetHighestPoint(
			MGVectorT<double> iDirection,
			ref MGPointT<double> oHighestPnt);

		/// <summary>
		/// Determine le nombre de points pour une deviation de discretisation donnee.
		/// </summary>
		uint DiscretizeNumber(float DiscValue);

		/// <summary>
		/// Determine la deviation pour un nombre de points donne.
		/// </summary>
		float DiscretizeDeviation(uint NbPoint);

		/// <summary>
		/// Discretisation avec une erreur de discretisation donnee. La base courante est utilisee.
		/// </summary>
		short Discretize(
			float DiscValue,
			IMGMultiLine DiscretCurve,
			IMGPolyhedron DiscretPoly);

		/// <summary>
		/// Discretisation en NbPoint points.
		/// </summary>
		void Discretize(
			uint NbPoint,
			IMGMultiLine DiscretCurve,
			IMGPolyhedron DiscretPoly);


		/// <summary>
		/// Retourne la longueur (sur toute la longueur du cercle) du cercle.
		/// </summary>
		double GetMainDimension();

		/// <summary>
		/// Indique si l'arete principale est planaire ou non.
		/// </summary>
		bool IsPlanar();


		/// <summary>
		/// Retourne le vertex le plus proche du point.
		/// </summary>
		MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
	}




	/// <summary>
	/// Interface de la classe des features 'cone'.
	/// </summary>
	public interface IMFCone : IMGFeature, IMGComp {
		/// <summary>
		/// Initialiser les attributs internes avec les donnees de base.
		/// </summary>
		void InitNull();

		/// <summary>
		/// Applique une matrice a la droite (iMatToMult) a chacun des points du
		/// cercle.
		/// </summary>
		void Transform(IMMatrix3x4 MatToMult);


		/// <summary>
		/// Initialiser les attributs internes avec les donnees fournies.
		/// </summary>
		void InitWithAngle(
			MGPointT<double> iBaseCenter,
			MGVectorT<double> iNormalDir,
			double iBaseRadius,
			double iAngle,
			double iLength);

		/// <summary>
		/// Initialiser les attributs internes avec les donnees fournies.
		/// </summary>
		void Init(
			MGPointT<double> iBaseCenter,
			MGVectorT<double> iNormalDir,
			double iBaseRadius,
			double iSRadius,
			double iLength);

		/// <summary>
		/// Retourne la valeur du rayon de base.
		/// </summary>
		double GetBaseRadius();

		/// <summary>
		/// Modifie le rayon de base.
		/// </summary>
		bool SetBaseRadius(double iRadius);

		/// <summary>
		/// Retourne le rayon du haut du cone 'tronque'.
		/// </summary>
		double GetTopRadius();

		/// <summary>
		/// Modifie le rayon du haut du cone 'tronque'.
		/// </summary>
		bool SetTopRadius(double iRadius);

		/// <summary>
		/// Retourne la valeur de la longeur du cone.
		/// </summary>
		double GetLength();

		/// <summary>
		/// Inverse le bas et le haut du cone, le sens devient l'oppose.
		/// </summary>
		void Reverse();

		/// <summary>
		/// Modifie la valeur de la longueur du cone.
		/// </summary>
		bool SetLength(double iLength);

		/// <summary>
		/// Retourne le signe de l'angle du cone.
		/// </summary>
		bool IsAngleNeg();

		/// <summary>
		/// Retourne la valeur de l'angle.
		/// </summary>
		double GetAngle();

		/// <summary>
		/// Retourne la valeur de l'angle en degré.
		/// </summary>
		double GetAngleDegree();

		/// <summary>
		/// Retourne la valeur de la surface.
		/// </summary>
		double GetSurface();


		/// <summary>
		/// Retourne les intersections du cone avec une droite.
		/// </summary>
		int IntLine3DCone(
			ref MGPointT<double> _oProjectedPt1,
			ref MGPointT<double> _oProjectedPt2,
			MGPointT<double> _iPointToProject,
			MGVectorT<double> _iVectorDirection);


		/// <summary>
		/// Retourne la boite encadrante du cone 3D.
		/// </summary>
		int GetBoundingBox(
			ref MGPointT<double> TheLowerPoint,
			ref MGPointT<double> TheUpperPoint);

		/// <summary>
		/// Retourne le point le plus haut du cableau dans une direction donnee.
		/// </summary>
		short GetHighestPoint(
			MGVectorT<double> iDirection,
			ref MGPointT<double> oHighestPnt);

		/// <summary>
		/// Determine le nombre de points pour une deviation de discretisation donnee.
		/// </summary>
		uint DiscretizeNumber(float DiscValue);

		/// <summary>
		/// Determine la deviation pour un nombre de points donne.
		/// </summary>
		float DiscretizeDeviation(uint NbPoint);

		/// <summary>
		/// Discretisation avec une erreur de discretisation donnee. La base courante est utilisee.
		/// </summary>
		short Discretize(
			float DiscValue,
			IMGMultiLine DiscretCurve,
			IMGPolyhedron DiscretPoly);

		/// <summary>
		/// Discretisation en NbPoint points.
		/// </summary>
		void Discretize(
			uint NbPoint,
			IMGMultiLine DiscretCurve,
			IMGPolyhedron DiscretPoly);


		/// <summary>
		/// Retourne la longueur du cone.
		/// </summary>
		double GetMainDimension();

		/// <summary>
		/// Retourne le point de base du cone.
		/// </summary>
		MGPointT<double> GetBaseCenter();

		/// <summary>
		/// Retourne le point du haut du cone.
		/// </summary>
		MGPointT<double> GetTopCenter();

		/// <summary>
		/// Retourne le cercle correspondant au bas du cone.
		/// </summary>
		IMFCircle GetBaseCircle();

		/// <summary>
		/// Retourne le cercle correspondant au haut du cone.
		/// </summary>
		IMFCircle GetTopCircle();

		/// <summary>
		/// Retourne le cercle correspondant au cone avec une valeur donnée.
		/// </summary>
		IMFCircle GetCircle(double IsoValue);

		/// <summary>
		/// Retourne le vertex le plus proche du point.
		/// </summary>
		MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);

		/// <summary>
		/// Distance d'un point a un cone.
		/// Si la distance n'est pas calculable, elle = -1.
		/// </summary>
		float PointDistance(
			MGPointT<double> iPoint,
			bool iCalcIn3D = true,
			MGPointT<double>? ProjPoint = null,
			MGVectorT<double>? localNormal = null);

		/// <summary>
		/// Distance d'un point a un cone suivant un vecteur.
		/// </summary>
		double PointDistanceDir(
			MGPointT<double> iPoint,
			MGVectorT<double> iProjDir);

		/// <summary>
		/// Distance d'un point a un cone.
		/// </summary>
		double SqPointDistance(
			MGPointT<double> iPoint,
			MGVectorT<double>? iProjDir = null);

		/// <summary>
		/// Retourne les limites du cone.
		/// Il s'agit de la bordure de la surface conique de la feature,
		/// pas d'un systeme symbolique.
		/// </summary>
		void GetBorders(
			IList<IMGMultiLine> oFeatureTable);
	};
}
