/* ==========================================================================
   Class  : IMUtil1
   ========================================================================== 
   Comments : Managed IMUtil1 Interface
   ========================================================================== */
using System;
using ZalviRio.Math;
using ZalviRio.Back;
using ZalviRio.Point;
using ZalviRio.General;
using ZalviRio.Front;
using ZalviRio.Graph;
using ZalviRio.Body;
using ZalviRio.Surf;
using ZalviRio.Feature; 
using ZalviRio.Tuple;

namespace ZalviRio.General
{

    /// <summary>
    /// Static geometric services. AbsoluteAccuracySet changes the shared tolerance that the
    /// point-confusion tests rely on.
    /// </summary>
    public interface IMUtil1Static
    {
        /// <summary>
        /// Set the minimum distance to consider that two points are confused.
        /// Square of the argument is used to simlify distance computation.
        /// The default value is 1e-05.
        /// </summary>
        void AbsoluteAccuracySet(double AbsoluteAccuracy = 1e-05);

        /// <summary>
        /// Get the minimum distance to consider that two points are confused in double precision.
        /// </summary>
        double AbsoluteAccuracyGet();
        /// <summary>
        /// Get the minimum  distance to consider that two points are confused in square in double precision.
        /// </summary>
        double AbsoluteAccuracyGetSquare();
        /// <summary>
        /// Get the minimum distance to consider that two points are confused in double precision.
        /// </summary>
        double AbsoluteAccuracyGetDbl();
        /// <summary>
        /// Get the minimum  distance to consider that two points are confused in square in double precision.
        /// </summary>
        double AbsoluteAccuracyGetDblSquare();
        //---- Math services ----
        float Fabsf(float a);
        /// <summary>
        /// A float counterpart of FastACos1.
        /// </summary>
        float FastACos0(float fValue);
        /// <summary>
        /// A double counterpart of FastACos0.
        /// </summary>
        double FastACos1(double fValue);


        //---- File services ----

        /// <summary>
        /// DetectAsciiFormat
        /// *[in] Filename : full name of the file (UTF8 or UCS2)
        /// *[out] Format : format of the file
        /// </summary>
        int DetectAsciiFormat(string iFilename, out string oFormat);

        /// <summary>
        /// GetPLYType
        /// *[in] FilePath : full name of the file (UTF8 or UCS2)
        /// </summary>
        short GetPLYType(string iFilePath);


        //---- Intersections ----
        /// <summary>
        /// IntLine3D
        /// PtA=Result=PtLine+alpha*LineDir ;PtB=Result=PtLine+beta*LineDir
        /// NOTICE: 
        ///  ==> PtA/PtB = "Result"  doit être en dehors du domaine [DL1/AL1], [DL2/AL2] et appartenir à la droite.
        ///  ==> Result peut etre initialisé mais n'est pas forcément important
        /// *[io] Result : Resultat de l'intersection
        /// *[in] PtLine et LineDir : vecteur directeur definissant la droite repère
        /// *[in] AL1,DL1,AL2,DL2 : valeurs intermédiaires d'abscisse curviligne
        /// *[in] Accuracy : valeur erreur (défaut=1.e-6)
        /// *[ret]  2 : Ok soluce 1 ; 4 : Ok soluce 2 ; ?? Echec dépend des cas 6+ veut Idem 6-
        /// SIDE-EFFECTS: Result et Result1 and Result2 peuvent etre modifies
        /// </summary>
        uint IntLine3D(ref MGPointT<double> Result, MGPointT<double> DL1, MGPointT<double> AL1,
                       MGPointT<double> DL2, MGPointT<double> AL2, double Accuracy = 0);
        /// <summary>
        /// int IntLine3DPlanar
        /// Intersect a line with the plane defined by P1 & P2
        /// *[io] Result : Resultat de l'intersection (Est IN/OUT suivant la possibilite de maths ?)
        /// *[in] PtLine       : un point de la droite random
        /// *[in] LineDir      : vecteur directeur de la droite random
        /// *[in] P1 ; P2      : points du plan
        /// *[in] CalType  : Type de resolution :
        ///	  =O => Resolution avec la plus grande composante de la droite (LineDir)* 
        ///		 => Precis quelle que soit la position de la ligne mais la droite n'est pas forcément sur le plan
        ///	  =1 => Resolution z=0                                                    
        ///		 => L'intersection est Precise si la droite appartient bien au plan (Z=0) cf Nist52CPlan
        ///		 => Attention tout de meme aux cas degeneres en X & Y
        ///
        /// *ret  =  0 : Impossible
        /// * 1 : Ok Soluce 1 i.e obliquité i.e Intersection satisfaisante
        /// * 2 : Ok Soluce 2 i.e rectitude i.e giving not a point def problem but a line solution of complex caracteristics
        /// *-1 : Deg 1 cte: this MUST call the 2D case            
        /// *-2 : Deg 1 cte: this MUST call the 2Dcase            
        /// *-3 : Deg 1 cte: this MUST call the 2D case            
        /// *-1 : Ok Soluce 1 Deg : Droite du plan
        ///
        /// IN/OUT de si le résultat ne rentre pas dans le plan ?
        /// WARNINGS: WARNING : ideale serait de boucler sur l'ensemble des points du cloud pour savoir si 
        /// l'intersection rentre bien dedans ... si trop sparse ... Detect & suggest appeler la 2D case i.e. r>=1 alors se caser en z, et sup notices...
        /// </summary>
        int IntLine3DPlanar(ref MGPointT<double> Result, MGPointT<double> PtLine,
                            MGVectorT<double> LineDir, MGPointT<double> P1, MGPointT<double> P2, int CalType);
        /// <summary>
        /// int IntLine3DBest (pb dumb intersection of nearby lines with cross-perpendicular directions...)
        /// Only for identification purpose on aligned circles section by trying to find 3D centers
        /// With a list of (more than 2) intersecting lines Dir & Pt i.e. compute a 3D intersection 
        /// of N 3D lines as defined where iNbLines is the dim. of _iPtsLine and _iPtDirection
        /// if iArray of pts on line is NULL or 0, iArray of oPtsLine[0] default to [0 0 0]
        /// algo used: minimizing distances instead intersecting lines
        /// returns 0 if failed   
        /// </summary>
        int IntLine3DBest(ref MGPointT<double> _oResult, MGPointT<double>[] _iPtsLine, MGVectorT<double>[] _iPtDirection, int _iNbLines);

        // 3D : Intersectionde 2 plans
        int IntPlanePlane(MGPointT<double> Ptplan1, MGVectorT<double> NormalPlan1, MGPointT<double> Ptplan2, MGVectorT<double> NormalPlan2, ref MGPointT<double> PtOnLine, ref MGVectorT<double> DirLine);
        /// <summary>
        /// IntA and IntB are nullable, so callers may omit the intersection points. OptSeg selects
        /// segment or infinite-line behaviour.
        /// </summary>
        int IntSphereLine(MGPointT<double> PtA, MGPointT<double> PtB, int OptSeg, MGPointT<double> Center, double Radius, MGPointT<double>? IntA, MGPointT<double>? IntB);
        /// <summary>
        /// A 2D variant of the sphere-line intersection that returns short.
        /// </summary>
        short IntCircleLine2D(MGPointT<double> PtA, MGPointT<double> PtB, short OptSeg, MGPointT<double> Center, double Radius, MGPointT<double>? IntA, MGPointT<double>? IntB);
        /// <summary>
        /// The cylinder is given by the bottom and top axis points and the radius.
        /// </summary>
        short IntCylinderLine3D(MGPointT<double> iPtA, MGPointT<double> iPtB, short iOptSeg, MGPointT<double> iBottom, MGPointT<double> iTop, double iRadius, MGPointT<double>? oIntA, MGPointT<double>? oIntB);

        /// <summary>
        /// IntA and IntB are nullable outputs that receive up to two intersection points.
        /// </summary>
        short IntCircleCircle2D(MGPointT<double> CenterA, double RadiusA, MGPointT<double> CenterB, double RadiusB, MGPointT<double>? IntA, MGPointT<double>? IntB);

        /// <summary>
        /// Compute the volume of the tetrahedron abcd.
        /// the result is signed. The signed is + if the triangle (abd) is oriented counterclockwise.
        /// </summary>
        double VolumeTetra(MGPointT<double> P1, MGPointT<double> P2, MGPointT<double> P3, MGPointT<double> P4);
        
        /// <summary>
        /// square distance of point to Plane distance
        /// Ptplan  : a point on the plane
        /// NormalPlan  : a normal direction of the plane (normed vector)
        /// PointToProject : the point (or vector) to project
        /// *r=0 minmum distance is Ptplan(ProjPoint)
        /// *r=1 minmum distance is 0
        /// </summary>
        double SquareDistPtPlane(MGPointT<double> Ptplan, MGVectorT<double> NormalPlan, MGPointT<double> PointToProject);

        /// <summary>
        /// square distance of point to Plane distance
        /// Ptplan  : a point on the plane
        /// NormalPlan  : a normal direction of the plane (normed vector)
        /// PointToProject : the point (or vector) to project
        /// Result: <0 if point located 'up' the plane, >0 if point under
        /// </summary>
        double SquareDistPtPlaneSigned(MGPointT<double> Ptplan, MGVectorT<double> NormalPlan, MGPointT<double> PointToProject);

        /// <summary>
        /// signed distance of point to Plane distance.
        /// 'signed' : positive value out of the material, negative in.
        /// iPtPlan  : a point on the plane
        /// iNormalPlan  : a normal direction of the plane (normed vector)
        /// iPointToProject : the point (or vector) to project
        /// *r=0 minmum distance is Ptplan(ProjPoint)
        /// *r=1 minmum distance is 0
        /// </summary>
        double DistPtPlaneNormedVector(MGPointT<double> iPtPlan, MGVectorT<double> iNormalPlan, MGPointT<double> iPointToProject);
        
        /// <summary>
        ///  Compute the distance between a point and a circle.
        /// </summary>
        double DistanceToCircle(MGPointT<double> iPoint, MGPointT<double> iCenter, MGVectorT<double> iNormal, double iRadius);

        /// <summary>
        ///  Compute the distance between a point and a sphere.
        /// </summary>
        double DistanceToSphere(MGPointT<double> iPoint, MGPointT<double> iCenter, double iRadius);

        /// <summary>
        /// square distance of point to infinite line--square distance or Inf if NormalPlan normal NULL defined plane
        /// Ptplan  : a point on the plane
        /// NormalPlan   : a normal direction of the plane
        /// PointToProject : the point (or vector) to project
        /// </summary>
        double SquareDistPtInfLine(MGPointT<double> PtToProject, MGPointT<double> P1, MGPointT<double> P2);
        /// <summary>
        /// square distance of point to infinite line
        /// P1  : a point on the plane
        /// Direction   : a direction of line
        /// PtToProject : the point (or vector) to project
        /// </summary>
        double SquareDistPtInfLine(MGPointT<double> PtToProject, MGPointT<double> Pnt, MGVectorT<double> Direction);

        /// <summary>
        /// square distance of point to infinite line--square distance or Inf if NormalPlan normal NULL defined plane
        /// Ptplan  : a point on the plane
        /// NormalPlan   : a normal direction of the plane
        /// PointToProject : the point (or vector) to project
        /// </summary>
        double SquareDistPtInfLine2D(MGPointT<double> PtToProject, MGPointT<double> P1, MGPointT<double> P2);
        /// <summary>
        /// square distance of point to infinite line
        /// P1  : a point on the plane
        /// Direction   : a direction of line
        /// PtToProject : the point (or vector) to project
        /// </summary>
        double SquareDistPtInfLine2D(MGPointT<double> PtToProject, MGPointT<double> Pnt, MGVectorT<double> Direction);

        /// <summary>
        ///Projection du point sur la droite ! obsolete voir Line Nist & IMSuccUtil1 + SquareDist... + IntLine
        /// P1, P2 : Defining the Line (P1=(t=0);P2=(t=1))
        /// PtToProject: Pipont a projeter sur la droite
        /// CalType:  0 => Expression de la droite avec deux points (P1 & P2)       
        ///           1 => Projection dans le sens du deltat               
        ///           2 => Contraint dans l'espace du deltat entre [0,1]   
        ///           3 => Trouve le point le plus proche entre les points::: Incompatible recup ?
        ///           4 => Low case no div° du calcul de distance bien que 2> 
        /// *ret : min distance or circle radius for valradex_send_error cases : 1e-100 or 0 for Mat & Mat3
        /// </summary>
        double ProjPtLine(ref MGPointT<double> Result, MGPointT<double> PtToProject, MGPointT<double> P1, MGPointT<double> P2, int CalType = 0);
        /// <summary>
        ///Projection du point sur la droite ! obsolete voir Line Nist & IMSuccUtil1 + SquareDist... + IntLine
        /// P1, P2 : Defining the Line (P1=(t=0);P2=(t=1))
        /// PtToProject: Pipont a projeter sur la droite
        /// CalType:  0 => Expression de la droite avec deux points (P1 & P2)       
        ///           1 => Projection dans le sens du deltat               
        ///           2 => Contraint dans l'espace du deltat entre [0,1]   
        ///           3 => Trouve le point le plus proche entre les points::: Incompatible recup ?
        ///           4 => Low case no div° du calcul de distance bien que 2> 
        /// *ret : min distance or circle radius for valradex_send_error cases : 1e-100 or 0 for Mat & Mat3
        /// </summary>
        double ProjPtLine2D(ref MGPointT<double> Result, MGPointT<double> PtToProject, MGPointT<double> P1, MGPointT<double> P2, int CalType = 0);
        /// <summary>
        ///Projection du point sur la droite
        /// P1, Direction: Defining the Line Direction of size A (P2 =(t=1)= P1(t=0) + Direction
        /// PtToProject: Pipont a projeter sur la droite
        /// CalType:  0 => Expression de la droite avec deux points (P1 & P2)       
        ///           1 => Projection dans le sens du deltat               
        ///           2 => Contraint dans l'espace du deltat entre [0,1]   
        ///           3 => Trouve le point le plus proche entre les points::: Incompatible recup ?
        ///           4 => Low case no div° du calcul de distance bien que 2> 
        /// *ret : min distance or circle radius for valradex_send_error cases : 1e-100 or 0 for Mat & Mat3
        /// </summary>
        double ProjPtLine(ref MGPointT<double> Result, MGPointT<double> PtToProject, MGPointT<double> P1, MGVectorT<double> Direction, int CalType = 0);
        /// <summary>
        ///Projection du point sur la droite
        /// P1, Direction: Defining the Line Direction of size A (P2 =(t=1)= P1(t=0) + Direction
        /// PtToProject: Pipont a projeter sur la droite
        /// CalType:  0 => Expression de la droite avec deux points (P1 & P2)       
        ///           1 => Projection dans le sens du deltat               
        ///           2 => Contraint dans l'espace du deltat entre [0,1]   
        ///           3 => Trouve le point le plus proche entre les points::: Incompatible recup ?
        ///           4 => Low case no div° du calcul de distance bien que 2> 
        /// *ret : min distance or circle radius for valradex_send_error cases : 1e-100 or 0 for Mat & Mat3
        /// </summary>
        double ProjPtLine2D(ref MGPointT<double> Result, MGPointT<double> PtToProject, MGPointT<double> P1, MGVectorT<double> Direction, int CalType = 0);
        /// <summary>
        /// Project Point to Plane distance
        /// NormalPlan  : a normal direction of the plane (normed vector)
        /// PointToProject : the point (or vector) to project
        /// </summary>
        int ProjPtPlane(ref MGPointT<double> ProjPoint, MGVectorT<double> NormalPlan, MGPointT<double> PointToProject);

        /// <summary>
        /// Project Vector to Plane distance
        /// NormalPlan  : a normal direction of the plane (normed vector)
        /// VectToProject : the vector to project
        /// </summary>
        int ProjPtPlane(ref MGVectorT<double> ProjVector, MGVectorT<double> NormalPlan, MGVectorT<double> VectToProject);
        /// <summary>
        /// A plane given by a point and a normal, unlike the overloads above that take only the
        /// normal.
        /// </summary>
        int ProjPtPlane(ref MGPointT<double> ProjPoint, MGPointT<double> Ptplan, MGVectorT<double> NormalPlan, MGPointT<double> PointToProject);
        /// <summary>
        /// Projects along ProjDir instead of along the plane normal.
        /// </summary>
        int ProjPtPlane(ref MGPointT<double> ProjPoint, MGPointT<double> Ptplan,
                        MGVectorT<double> NormalPlan, MGPointT<double> PointToProject,
                        MGVectorT<double> ProjDir);

        /// <summary>
        /// The circle is given by its center, normal and radius.
        /// </summary>
        int ProjPtCircle(ref MGPointT<double> ProjPoint, MGPointT<double> CenterCircle, MGVectorT<double> NormalCircle, double fRadius, MGPointT<double> PointToProject);

        /// <summary>
        /// The sphere is given by its center and radius.
        /// </summary>
        int ProjPtSphere(ref MGPointT<double> ProjPoint, MGPointT<double> CenterSphere, double fRadius, MGPointT<double> PointToProject);

        /// <summary>
        /// The cylinder axis runs from Center1 to Center2.
        /// </summary>
        int ProjPtCylinder(ref MGPointT<double> ProjPoint, MGPointT<double> Center1, MGPointT<double> Center2, double fRadius, MGPointT<double> PointToProject);

        /// <summary>
        /// A truncated cone from Center1 with fRadius1 to Center2 with fRadius2.
        /// </summary>
        int ProjPtCone(ref MGPointT<double> ProjPoint, MGPointT<double> Center1, MGPointT<double> Center2, double fRadius1, double fRadius2, MGPointT<double> PointToProject);

        /// <summary>
        /// An infinite cone defined by its base center, axis normal, radius and angle.
        /// </summary>
        int ProjPtInfCone(ref MGPointT<double> ProjPoint, MGPointT<double> CenterBase, MGVectorT<double> NormalConeAxis, double fRadius, double fAngle, MGPointT<double> PointToProject);


        //---------------- CIRCLES ------------------
        // CIRCLES : 3D stuff
        /// <summary>
        /// compute then circle radius OR get the radius regarding center &  xCenterToP1 and Y is not complanar is a 
        /// vel solution found (i.e. "best XY plane", a radius) 3 points of a circle obs.by output  radius at file scope
        /// </summary>
        double Circle3Points3D(MGPointT<double> P0, MGPointT<double> P1, MGPointT<double> P2);

        /// <summary>
        /// Compute a circle from three points P0, P1, P2
        /// Return radius & Center 
        /// it doesn't work if the points are aligned and return a square radius to 0
        /// </summary>
        int Circle3Points3D(ref MGPointT<double> Center, ref double SquareRadius, MGPointT<double> P0, MGPointT<double> P1, MGPointT<double> P2);
        /// <summary>
        /// Compute tangent lines to a 3D circle from a 3D point on or out of the plane.
        /// </summary>
        int TangentLineToCircle(MGPointT<double> iCenter, MGVectorT<double> iCircleNormal, double iRadius, MGPointT<double> iP0, ref MGVectorT<double> oV1, ref MGVectorT<double> oV2);
        //------------------------------------------------

        // CIRCLES : 2d
        /// <summary>
        /// compute a 2D(plane) circle given a point & a tangence (... If output found: check Radius & Center to 0 )
        /// supported if valradex_send_error: Pt on tnagence & Center on tangence, ro Tangences colinears: use a crc3...
        /// This set of services work in the xy projected plane
        /// </summary>
        int CircleTg2P3D(ref MGPointT<double> Center, ref double SquareRadius, MGPointT<double> P0, MGVectorT<double> V0, MGPointT<double> P1);
        /// <summary>
        /// Once the center is defined i.e assume he's choisit, the computation is fast
        /// </summary>
        double CircleTg2P3D(MGPointT<double> P0, MGVectorT<double> V0, MGPointT<double> P1);
        /// <summary>
        /// This service finds a circle tangent to two lines with a given radius.
        /// P1 and Slope1 are a point and a vector on the first straight Line.
        /// P2 and Slope2 Are a point and a vector on the second straight Line.
        /// Pt is a point that will disambiguate the multiple solution around.
        /// </summary>
        short CircleTgTgP2D(
            ref MGPointT<double> oCenter1, ref double oRadius1,
            ref MGPointT<double> oCenter2, ref double oRadius2,
            MGPointT<double> P1, MGVectorT<double> Slope1,
            MGPointT<double> P2, MGVectorT<double> Slope2,
            MGPointT<double> Pt);
        /// <summary>
        /// An overload that takes each line as two points (P11/P12 and P21/P22) instead of a point
        /// and a slope.
        /// </summary>
        short CircleTgTgP2D(ref MGPointT<double> oCenter1, ref double oRadius1, ref MGPointT<double> oCenter2, ref double oRadius2, MGPointT<double> P11, MGPointT<double> P12, MGPointT<double> P21, MGPointT<double> P22, MGPointT<double> Pt);
        
        /// <summary>
        /// 3D variant that also returns the normal of the plane holding the circle.
        /// </summary>
        short CircleTgTgP3D(
            ref MGPointT<double> _oCenter1, ref double _oRadius1,
            ref MGPointT<double> _oCenter2, ref double _oRadius2,
            ref MGVectorT<double> _oNormal,
                MGPointT<double> P1, MGVectorT<double> V1,
                MGPointT<double> P2, MGVectorT<double> V2,
                MGPointT<double> Pt);

        /// <summary>
        /// Returns the squared radius, like Circle3Points3D.
        /// </summary>
        int CircleInscribed(ref MGPointT<double> Center, ref double SquareRadius, MGPointT<double> P1, MGPointT<double> P2, MGPointT<double> P3);

        /// <summary>
        /// Fills SetOfSeedPoint from StartAngle in steps of AngleIncr. Failures are reported
        /// through MessageError.
        /// </summary>
        int CircleSample(MGPointT<double> Center, MGVectorT<double> Normal, double Radius, float StartAngle, float AngleIncr, MGPointT<double>? FirstPoint, MGPointT<double>[] SetOfSeedPoint, out string MessageError);
        //---------------- LINES ------------------

        /// <summary>
        /// Compute the shortest length between lines.
        /// Each line is given with 2 points : LN = ( TablePoint[2ull+I], TablePoint[2ull+I+1]).
        /// *[in] TablePoint : NbPointsderniers 2pts = la derniere droite
        /// *[in] Cal3D : En 3D 1 pour 3D, 0 pour 2D
        /// </summary>
        void ShortestLength(MGPointT<double>[] TablePoint, bool Cal3D);

        /// <summary>
        /// Get the temp by MGKernel of the path.
        /// NOTE : WARNING : the path is defined by the {System.TEMP} : % INSTALLATION and cannot be modified !!!
        /// Such service return a default writable path : c:/Users/xxx/App/Local/Temp/
        /// For platform generation, locate the temp directory is no more checked !! And doesn't make things more secure !!!
        /// Moreover previous implementation was crashing : such path does not exists for every system when the {TEMP} has been deleted
        /// </summary>
        string GetTempDir();
        // Get the home user path of the currently logged user.
        string GetUserDir();
        // Given the logged user, returns the path to his private datas. Typically this path looks like "C:\Documents and Settings\UserName\Application Data\".
        string GetUserAppDataDir();
        // Given the logged user, returns the path to his private datas. Typically this path looks like "C:\Documents and Settings\UserName\Local Settings\Application Data\".
        string GetUserAppDataLocalDir();

        // Get the location from where the executable is executed
        string GetExecutablePath();
       /// <summary>
        /// ATTENTION : Ne gere pas les 1__a__2
        /// Version1 : any string OR valid flx version : like {1;2;17;14}
        /// Compare 2 versions
        /// Version are now defined like "Major.Minor.Build.Compilation"
        /// </summary>
        int CmpVersion(ushort[] Version1, ushort[] Version2);



        /* File messages */

        // utilitaire de création de fichiers vides (c2dify.c) pour les roadmaps     
        int FileCreate(string FileName, bool DelIfExist, uint ProtectionMask);

        /// <summary>
        /// Computation of max variance between inter class
        /// </summary>
        int ComputeMaxVarianceInterClass(float[] distrib, uint iNbElt);

        /// <summary>
        /// Returns the number of points along a side of sideLength for a spacing of maxDist.
        /// </summary>
        uint GetNbPtSide(float sideLength, float maxDist);
    }
}
