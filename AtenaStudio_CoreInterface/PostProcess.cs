/*
 * Wraps a native post-processing object reached through postProcessPtr and keeps managed state for
 * result selection, legends, cut planes and 1D evolutions along planes. Most settings are plain
 * fields behind properties. Calls that touch the native object pass postProcessPtr to NativeCore.
 * Visibility changes are staged: the SetVisibleDomain methods store the requested lists and raise
 * need-reset flags instead of applying anything at once. Legend text is written into "future"
 * strings, kept apart from the "current" ones. Dispose releases native resources and suppresses
 * finalization.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace AtenaStudio_CoreInterface
{
    public partial class PostProcess : IDisposable
    {
        /// <summary>
        /// Native instance passed to every NativeCore call in this class that needs one;
        /// RefreshFeModelDimension reports false when it is null.
        /// </summary>
        unsafe private CCPostProcess* postProcessPtr;

        /// <summary>
        /// Last selected request, item and output location for each result type (scalar, 1D
        /// evolution, vector, tensor). Item ids are 1-based, as GetCurrentResultItemIndex subtracts
        /// one. Locations are stored as ints and cast back to DataLocation on read. Vectors and
        /// tensors keep no item id.
        /// </summary>
        private int saved_request_id,
            saved_item_id,
            saved_output_loc_type,
            saved_evolution_1D_request_id,
            saved_evolution_1D_item_id,
            saved_evolution_1D_output_loc_type,
            saved_vector_request_id,
            saved_vector_output_loc_type,
            saved_tensor_request_id,
            saved_tensor_output_loc_type;

        private List<int> cachedOutputItems;
        private int maxCachedOutputItemsCount;

        private bool lightsOn,
            drawDeformedModel;

        private ModelViewStyle modelViewStyle,
            undeformedModelStyle;

        private bool isForcedToRedraw;

        /// <summary>
        /// Pending visibility selections set by the SetVisibleDomain methods; they are held by
        /// reference, so later changes to the caller's lists show through here.
        /// </summary>
        private List<int> visibleGroupsTemp;
        private Dictionary<int, List<int>> visibleElementIDsTemp;
        private List<int> visibleNodeIDsTemp;
        /// <summary>
        /// Raised by the matching SetVisibleDomain method, or all together by ResetVisibleGroups,
        /// to mark that the stored visibility selection has changed.
        /// </summary>
        private bool visibleGroupsNeedReset,
            visibleElementsNeedReset,
            visibleNodesNeedReset;

        /// <summary>
        /// SetResultLegendValueString writes only the future string of each pair; the current
        /// string stays as it was.
        /// </summary>
        private string futureScalarLegendValueString,
            currentScalarLegendValueString;

        // second, those need to be kept in otder to make proper legend from these strings:
        private string futureEvolution1DLegendValueString,
            currentEvolution1DLegendValueString;

        private string futureVectorLegendValueString,
            currentVectorLegendValueString,
            futureTensorLegendValueString,
            currentTensorLegendValueString;
        private float legendWidth, legendHeight;

        // data needed for Cut planes
        private double cutPlaneAxisScale, cutPlanesFontSize;
        /// <summary>
        /// Exposed as read-write properties; UpdateCutPlanesFontSize neither checks nor clears
        /// updateCutPlanesFontSizeNeeded.
        /// </summary>
        private bool updateCutPlanesFontSizeNeeded, needToUpdatePlaneAnnotations, needToRecalculatePlaneAnnotations;

        private bool cutsAutomaticUpdatePosition;

        /// <summary>
        /// cutPlaneAnnotations and cutPlanesGenerators are keyed by PlaneDefinition. The
        /// selected-plane properties index them directly, so the selected plane must have an entry
        /// in each.
        /// </summary>
        private List<PlaneDefinition> cutPlanes;
        private PlaneDefinition selectedPlane;
        private Dictionary<PlaneDefinition, PlaneAnnotation> cutPlaneAnnotations;
        private Dictionary<PlaneDefinition, PlanesGenerator> cutPlanesGenerators;

        // 1D
        private Dictionary<PlanesGenerator, Planes1DEvolution> cutPlanes1DEvolutions;

        /// <summary>
        /// Per-component displacements for drawing 1D evolutions; callers can only read them,
        /// through getters of the same names.
        /// </summary>
        private double evolutions1DDisplacement_Nx, evolutions1DDisplacement_Vy, evolutions1DDisplacement_Vz,
             evolutions1DDisplacement_Mx, evolutions1DDisplacement_My, evolutions1DDisplacement_Mz, evolutions1DDisplacement_Forces,
             evolutions1DDisplacement_Moments;
        private double evolutions1DFixedDisplacement_Nx, evolutions1DFixedDisplacement_Vy, evolutions1DFixedDisplacement_Vz,
             evolutions1DFixedDisplacement_Mx, evolutions1DFixedDisplacement_My, evolutions1DFixedDisplacement_Mz, evolutions1DFixedDisplacement_Forces,
             evolutions1DFixedDisplacement_Moments;

        private bool sameEvolution1DDisplacementForForces, sameEvolution1DDisplacementForMoments;

        private double evolutions1DScale_Nx, evolutions1DScale_Vy, evolutions1DScale_Vz,
             evolutions1DScale_Mx, evolutions1DScale_My, evolutions1DScale_Mz;

        private bool clippingAutomaticUpdatePosition;

        /// <summary>
        /// Used by PlanesDeltaX, PlanesDeltaY and PlanesDeltaZ when useRelativePlanesDelta is
        /// false; otherwise relativePlanesDelta scales the model size on each axis.
        /// </summary>
        private double absolutePlanesDeltaX, absolutePlanesDeltaY, absolutePlanesDeltaZ;
        private double relativePlanesDelta;
        private bool useRelativePlanesDelta;

        private double evolution1DDisplacementAxisX, evolution1DDisplacementAxisY, evolution1DDisplacementAxisZ;

        /// <summary>
        /// Draws the native test model with the chosen OpenGL path. Only the Immediate case runs a
        /// setup call before rendering. A method with no case draws nothing.
        /// </summary>
        unsafe public static void RenderTestModel(OpenGLDrawingMethod method)
        {
            switch (method)
            {
                case OpenGLDrawingMethod.Immediate:
                    NativeCore.SetupTestModelImmediate();
                    NativeCore.RenderTestModelImmediate();
                    break;

                case OpenGLDrawingMethod.DisplayLists:
                    NativeCore.RenderTestModelDisplayLists();
                    break;

                case OpenGLDrawingMethod.VertexArrays:
                    NativeCore.RenderTestModelVertexArrays();
                    break;

                case OpenGLDrawingMethod.VertexBufferObject:
                    NativeCore.RenderTestModelVertexBufferObject();
                    break;

                case OpenGLDrawingMethod.VBO_and_IBO:
                    NativeCore.RenderTestModelVboAndIbo();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Static pass-through to the native maxOutputRecordLength, shared by every PostProcess
        /// instance; the setter below writes the same value.
        /// </summary>
        public static int GetMaxOutputRecordLength()
        {
            return NativeCore.maxOutputRecordLength;
        }

        public static void SetMaxOutputRecordLength(int value)
        {
            NativeCore.maxOutputRecordLength = value;
        }

        unsafe public static bool IsLicenseExpired()
        {
            // The native call reports a byte; any non-zero value counts as expired, and only zero
            // counts as valid.
            return NativeCore.IsLicenseExpired() == (byte)0 ? false : true;
        }

        unsafe public bool RefreshFeModelDimension()
        {
            // With no native object there is nothing to refresh, so the result is false; otherwise
            // any non-zero native result maps to true.
            if (postProcessPtr != null)
            {
                return NativeCore.RefreshFeModelDimension(postProcessPtr) != 0;
            }

            return false;
        }

        /// <summary>
        /// Stores the list reference without copying or checking it and marks groups for reset; a
        /// null list is stored as given.
        /// </summary>
        public void SetVisibleDomainGroups(List<int> groupsToShow)
        {
            visibleGroupsTemp = groupsToShow;

            visibleGroupsNeedReset = true;
        }

        /// <summary>
        /// Same staging as for groups, here with a map from int keys to lists of element ids.
        /// </summary>
        public void SetVisibleDomainElements(Dictionary<int, List<int>> elementIDs)
        {
            visibleElementIDsTemp = elementIDs;

            visibleElementsNeedReset = true;
        }

        /// <summary>
        /// Same staging again, for node ids.
        /// </summary>
        public void SetVisibleDomainNodes(List<int> nodeIDs)
        {
            this.visibleNodeIDsTemp = nodeIDs;

            visibleNodesNeedReset = true;
        }

        public int MaxCachedOutputItemsCount
        {
            get { return this.maxCachedOutputItemsCount; }
        }

        public bool UseRelativePlanesDelta
        {
            get { return this.useRelativePlanesDelta; }
            set { this.useRelativePlanesDelta = value; }
        }

        public double RelativePlanesDelta
        {
            get { return this.relativePlanesDelta; }
            set { this.relativePlanesDelta = value; }
        }

        public double AbsolutePlanesDeltaX
        {
            get { return this.absolutePlanesDeltaX; }
            set { this.absolutePlanesDeltaX = value; }
        }

        public double AbsolutePlanesDeltaY
        {
            get { return this.absolutePlanesDeltaY; }
            set { this.absolutePlanesDeltaY = value; }
        }

        public double AbsolutePlanesDeltaZ
        {
            get { return this.absolutePlanesDeltaZ; }
            set { this.absolutePlanesDeltaZ = value; }
        }

        /// <summary>
        /// In relative mode the step is a fraction of the model's X size; for example, XSize 200
        /// and RelativePlanesDelta 0.05 give 10. In absolute mode AbsolutePlanesDeltaX is returned
        /// unchanged. The Y and Z properties below follow the same rule with YSize and ZSize.
        /// </summary>
        public double PlanesDeltaX
        {
            get
            {
                if (this.useRelativePlanesDelta)
                    return this.XSize * this.relativePlanesDelta;
                else
                    return this.absolutePlanesDeltaX;
            }
        }

        public double PlanesDeltaY
        {
            get
            {
                if (this.useRelativePlanesDelta)
                    return this.YSize * this.relativePlanesDelta;
                else
                    return this.absolutePlanesDeltaY;
            }
        }

        public double PlanesDeltaZ
        {
            get
            {
                if (this.useRelativePlanesDelta)
                    return this.ZSize * this.relativePlanesDelta;
                else
                    return this.absolutePlanesDeltaZ;
            }
        }

        public bool IsForcedToRedraw
        {
            get { return this.isForcedToRedraw; }
            set { this.isForcedToRedraw = value; }
        }

        public ModelViewStyle GetModelViewStyle()
        {
            return modelViewStyle;
        }

        /// <summary>
        /// Copies the iso-area flag and scale type into the properties for the settings' result
        /// type. It then pushes the settings to the native object and returns the result of that
        /// call. For result types with no branch, such as EVOLUTION_1D, only the native push
        /// happens.
        /// </summary>
        unsafe public bool SetColorScaleSettings(ColorScaleSettings colorScale)
        {
            if (colorScale.ResultsType == ResultType.SCALARS)
            {
                this.ScalarDrawIsoAreas = colorScale.DrawIsoAreas;
                this.ScalarColorScaleType = colorScale.ColorScaleType;
            }
            else if (colorScale.ResultsType == ResultType.VECTORS)
            {
                this.VectorDrawIsoAreas = colorScale.DrawIsoAreas;
                this.VectorColorScaleType = colorScale.ColorScaleType;
            }
            else if (colorScale.ResultsType == ResultType.TENSORS)
            {
                this.TensorDrawIsoAreas = colorScale.DrawIsoAreas;
                this.TensorColorScaleType = colorScale.ColorScaleType;
            }

            return colorScale.SetColorScaleInPostProcessObject(this.postProcessPtr);
        }

        /// <summary>
        /// Builds settings bound to the native object. This overload takes the scale type and
        /// iso-area flag explicitly; the overload below takes only the result type.
        /// </summary>
        unsafe public ColorScaleSettings GetColorScaleSettings(ResultType resultType, ColorScaleTypes type, bool drawIsoAreas)
        {
            return new ColorScaleSettings(this.postProcessPtr, type, drawIsoAreas, resultType);
        }

        unsafe public ColorScaleSettings GetColorScaleSettings(ResultType resultType)
        {
            return new ColorScaleSettings(this.postProcessPtr, resultType);
        }

        /// <summary>
        /// False when the list is null or empty; stops at the first enabled plane.
        /// </summary>
        public bool AnyEnabledCutPlane
        {
            get {
                if (this.cutPlanes != null && this.cutPlanes.Count > 0)
                        foreach (PlaneDefinition plane in this.cutPlanes)
                        if (plane.IsEnabled)
                            return true;

                return false;
            }
        }

        public bool LightsOn
        {
            get { return this.lightsOn; }
        }

        public double CutPlanesFontSize
        {
            get { return this.cutPlanesFontSize; }
        }

        public bool DrawDeformedModel
        {
            get { return this.drawDeformedModel; }
        }

        public ModelViewStyle GetUndeformedModelStyle()
        {
            return undeformedModelStyle;
        }

        /// <summary>
        /// Raises all three reset flags and leaves the stored pending lists as they are.
        /// </summary>
        public void ResetVisibleGroups()
        {
            this.visibleNodesNeedReset = this.visibleElementsNeedReset = this.visibleGroupsNeedReset = true;
        }

        /// <summary>
        /// Converts the location enum to its name and forwards it to the string overload.
        /// </summary>
        public static List<string> GetDataTypesForLocation(DataLocation location, DataFormat format)
        {
            return PostProcess.GetDataTypesForLocation(location.ToString(), format);
        }

        /// <summary>
        /// Same forwarding; lockTaken comes straight from the string overload.
        /// </summary>
        public static List<string> GetItemsForDataType(string dataType, DataLocation location, out bool lockTaken)
        {
            return PostProcess.GetItemsForDataType(dataType, location.ToString(), out lockTaken);
        }

        /// <summary>
        /// Stores the string only as the future legend value for the given result type; a result
        /// type without a case is ignored.
        /// </summary>
        public void SetResultLegendValueString(ResultType resultType, string legendString)
        {
            switch (resultType)
            {
                case ResultType.SCALARS:
                    this.futureScalarLegendValueString = legendString;
                    break;

                case ResultType.EVOLUTION_1D:
                    this.futureEvolution1DLegendValueString = legendString;
                    break;

                case ResultType.VECTORS:
                    this.futureVectorLegendValueString = legendString;
                    break;

                case ResultType.TENSORS:
                    this.futureTensorLegendValueString = legendString;
                    break;
            }
        }

        /// <summary>
        /// Turns the saved int back into a DataLocation; a result type with no saved location gives
        /// DataLocation.NONE.
        /// </summary>
        public DataLocation GetCurrentResultDataLocation(ResultType resultType)
        {
            switch (resultType)
            {
                case ResultType.SCALARS:
                    return (DataLocation)this.saved_output_loc_type;
                case ResultType.EVOLUTION_1D:
                    return (DataLocation)this.saved_evolution_1D_output_loc_type;
                case ResultType.VECTORS:
                    return (DataLocation)this.saved_vector_output_loc_type;
                case ResultType.TENSORS:
                    return (DataLocation)this.saved_tensor_output_loc_type;
                default:
                    return DataLocation.NONE;
            }
        }

        /// <summary>
        /// Converts the saved 1-based item id into a 0-based index; for example, saved_item_id 3
        /// gives 2 and 0 gives -1. Vectors, tensors and any other type give -1.
        /// </summary>
        public int GetCurrentResultItemIndex(ResultType resultType)
        {
            switch (resultType)
            {
                case ResultType.SCALARS:
                    return this.saved_item_id - 1;
                case ResultType.EVOLUTION_1D:
                    return this.saved_evolution_1D_item_id - 1;
                default:
                    return -1;
            }
        }

        public double Evolution1DDisplacementAxisX
        {
            get { return this.evolution1DDisplacementAxisX; }
            set { this.evolution1DDisplacementAxisX = value; }
        }

        public double Evolution1DDisplacementAxisY
        {
            get { return this.evolution1DDisplacementAxisY; }
            set { this.evolution1DDisplacementAxisY = value; }
        }

        public double Evolution1DDisplacementAxisZ
        {
            get { return this.evolution1DDisplacementAxisZ; }
            set { this.evolution1DDisplacementAxisZ = value; }
        }

        public bool ClippingAutomaticUpdatePosition
        {
            get { return this.clippingAutomaticUpdatePosition; }
            set { this.clippingAutomaticUpdatePosition = value; }
        }

        public List<PlaneDefinition> GetCutPlanes()
        {
            return cutPlanes;
        }

        /// <summary>
        /// Passes the id to the native object through postProcessPtr.
        /// </summary>
        unsafe public void ClearIntersectionInfo(int id)
        {
            NativeCore.ClearIntersectionInfo(postProcessPtr, id);
        }

        public PlaneDefinition SelectedPlane
        {
            get { return this.selectedPlane; }
            set { this.selectedPlane = value; }
        }

        public bool CutsAutomaticUpdatePosition
        {
            get { return this.cutsAutomaticUpdatePosition; }
            set { this.cutsAutomaticUpdatePosition = value; }
        }

        public Dictionary<PlaneDefinition, PlanesGenerator> GetCutPlanesGenerators()
        {
            return this.cutPlanesGenerators;
        }

        /// <summary>
        /// Looks up the generator for the selected plane. Null is returned only when no plane is
        /// selected. If the selected plane has no generator, the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public PlanesGenerator SelectedPlanesGenerator
        {
            get
            {
                PlaneDefinition plane = this.selectedPlane;

                return plane != null ? this.cutPlanesGenerators[plane] : null;
            }
        }

        public Dictionary<PlaneDefinition, PlaneAnnotation> GetCutPlaneAnnotations()
        {
            return this.cutPlaneAnnotations;
        }

        public void SetCutPlaneAnnotations(Dictionary<PlaneDefinition, PlaneAnnotation> annotations)
        {
            this.cutPlaneAnnotations = annotations;
        }

        /// <summary>
        /// Sets the font size to 0.7 of the arrow length of the first enabled cut plane; for
        /// example, a length of 20 gives 14. A length below 1 leaves the previous size unchanged.
        /// </summary>
        public void UpdateCutPlanesFontSize()
        {
            double arrowLength = getArrowLengthOfFirstEnabledCutPlane();
            if (arrowLength >= 1)
            {
                cutPlanesFontSize = arrowLength * .7;
            }
        }

        /// <summary>
        /// Sets the annotation's legend position to the fixed pair (50, -50).
        /// </summary>
        private void initCutPlaneLegendPosition(PlaneAnnotation plane)
        {
            plane.LegendX = 50;
            plane.LegendY = -50;
        }

        /// <summary>
        /// Same lookup pattern as SelectedPlanesGenerator: null when nothing is selected, and
        /// KeyNotFoundException when the selected plane has no annotation.
        /// </summary>
        public PlaneAnnotation SelectedPlaneAnnotation
        {
            get
            {
                PlaneDefinition currentPlane = this.selectedPlane;

                return currentPlane != null ? this.cutPlaneAnnotations[currentPlane] : null;
            }
        }

        public float LegendWidth
        {
            get { return legendWidth; }
            set { legendWidth = value; }
        }

        public float LegendHeight
        {
            get { return legendHeight; }
            set { legendHeight = value; }
        }

        public double CutPlaneAxisScale
        {
            get { return cutPlaneAxisScale; }
            set { cutPlaneAxisScale = value; }
        }

        /// <summary>
        /// Sets or clears the flag on every node of the native object; setFlag goes through as an
        /// int, and the last native argument is always 0.
        /// </summary>
        unsafe private void changeFlagForAllNodes(uint flag, int setFlag)
        {
            NativeCore.ChangeFlagForAllNodes(this.postProcessPtr, flag, setFlag, 0);
        }

        public bool UpdateCutPlanesFontSizeNeeded
        {
            get { return this.updateCutPlanesFontSizeNeeded; }
            set { this.updateCutPlanesFontSizeNeeded = value; }
        }

        public bool NeedToUpdatePlaneAnnotations
        {
            get { return this.needToUpdatePlaneAnnotations; }
            set { this.needToUpdatePlaneAnnotations = value; }
        }

        public bool NeedToRecalculatePlaneAnnotations
        {
            get { return this.needToRecalculatePlaneAnnotations; }
            set { needToRecalculatePlaneAnnotations = value; }
        }

        public Dictionary<PlanesGenerator, Planes1DEvolution> GetCutPlanes1DEvolutions()
        {
            return this.cutPlanes1DEvolutions;
        }

        public void SetCutPlane1DEvolutions(Dictionary<PlanesGenerator, Planes1DEvolution> planes1DEvolutions)
        {
            this.cutPlanes1DEvolutions = planes1DEvolutions;
        }

        /// <summary>
        /// Chains two lookups, from selected plane to generator and then from generator to
        /// evolution. It evaluates SelectedPlanesGenerator twice, and either lookup throws if its
        /// key is missing.
        /// </summary>
        public Planes1DEvolution SelectedPlanes1DEvolution
        {
            get
            {
                return (SelectedPlanesGenerator != null) ? this.cutPlanes1DEvolutions[SelectedPlanesGenerator] : null;
            }
        }

        /// <summary>
        /// These displacement getters and the fixed-displacement ones below have no setters; only
        /// the Evolutions1DScale properties can be assigned from outside.
        /// </summary>
        public double Evolutions1DDisplacement_Nx
        {
            get { return this.evolutions1DDisplacement_Nx; }
        }
        
        public double Evolutions1DDisplacement_Vy
        {
            get { return this.evolutions1DDisplacement_Vy; }
        }

        public double Evolutions1DDisplacement_Vz
        {
            get { return this.evolutions1DDisplacement_Vz; }
        }
        
        public double Evolutions1DDisplacement_Mx
        {
            get { return this.evolutions1DDisplacement_Mx; }
        }

        public double Evolutions1DDisplacement_My
        {
            get { return this.evolutions1DDisplacement_My; }
        }

        public double Evolutions1DDisplacement_Mz
        {
            get { return this.evolutions1DDisplacement_Mz; }
        }

        public double Evolutions1DDisplacement_Forces
        {
            get { return this.evolutions1DDisplacement_Forces; }
        }

        public double Evolutions1DDisplacement_Moments
        {
            get { return this.evolutions1DDisplacement_Moments; }
        }

        public double Evolutions1DFixedDisplacement_Nx
        {
            get { return this.evolutions1DFixedDisplacement_Nx; }
        }

        public double Evolutions1DFixedDisplacement_Vy
        {
            get { return this.evolutions1DFixedDisplacement_Vy; }
        }

        public double Evolutions1DFixedDisplacement_Vz
        {
            get { return this.evolutions1DFixedDisplacement_Vz; }
        }

        public double Evolutions1DFixedDisplacement_Mx
        {
            get { return this.evolutions1DFixedDisplacement_Mx; }
        }

        public double Evolutions1DFixedDisplacement_My
        {
            get { return this.evolutions1DFixedDisplacement_My; }
        }

        public double Evolutions1DFixedDisplacement_Mz
        {
            get { return this.evolutions1DFixedDisplacement_Mz; }
        }

        public double Evolutions1DFixedDisplacement_Forces
        {
            get { return this.evolutions1DFixedDisplacement_Forces; }
        }

        public double Evolutions1DFixedDisplacement_Moments
        {
            get { return this.evolutions1DFixedDisplacement_Moments; }
        }

        public double Evolutions1DScale_Nx
        {
            get { return this.evolutions1DScale_Nx; }
            set { this.evolutions1DScale_Nx = value; }
        }

        public double Evolutions1DScale_Vy
        {
            get { return this.evolutions1DScale_Vy; }
            set { this.evolutions1DScale_Vy = value; }
        }

        public double Evolutions1DScale_Vz
        {
            get { return this.evolutions1DScale_Vz; }
            set { this.evolutions1DScale_Vz = value; }
        }

        public double Evolutions1DScale_Mx
        {
            get { return this.evolutions1DScale_Mx; }
            set { this.evolutions1DScale_Mx = value; }
        }

        public double Evolutions1DScale_My
        {
            get { return this.evolutions1DScale_My; }
            set { this.evolutions1DScale_My = value; }
        }

        public double Evolutions1DScale_Mz
        {
            get { return this.evolutions1DScale_Mz; }
            set { this.evolutions1DScale_Mz = value; }
        }

        public bool SameEvolution1DDisplacementForForces
        {
            get { return this.sameEvolution1DDisplacementForForces; }
            set { this.sameEvolution1DDisplacementForForces = value; }
        }

        public bool SameEvolution1DDisplacementForMoments
        {
            get { return this.sameEvolution1DDisplacementForMoments; }
            set { this.sameEvolution1DDisplacementForMoments = value; }
        }

        /// <summary>
        /// Disables and hides every cut-plane annotation and every 1D evolution. Both dictionaries
        /// must be non-null, because their Values are enumerated without a check.
        /// </summary>
        public void TurnOffResultsComputedOnlyInPostProcessor()
        {
            // planes
            foreach (PlaneAnnotation plane in this.GetCutPlaneAnnotations().Values)
            {
                plane.IsEnabled = false;
                plane.IsShown = false;
            }

            // 1D
            foreach (Planes1DEvolution evolution1D in this.GetCutPlanes1DEvolutions().Values)
            {
                evolution1D.IsEnabled = false;
                evolution1D.IsShown = false;
            }
        }

        /// <summary>
        /// Native resources are released only for an explicit Dispose call; with disposing false
        /// nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                this.ReleaseNativeResources();
        }

        /// <summary>
        /// Forwards the location enum's name to the string overload.
        /// </summary>
        public static int getRequestId(string dataType, DataLocation location)
        {
            return getRequestId(dataType, location.ToString());
        }

        /// <summary>
        /// Releases native resources, then suppresses finalization, since cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
