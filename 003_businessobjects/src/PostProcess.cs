/*
 * Wraps a native post-processing object reached through postProcessPtr and keeps the display
 * settings on the managed side. These cover the saved result ids, legend strings, visibility
 * requests, cut planes with their annotations, generators and 1D evolutions, and the offsets and
 * scales for evolution plots. Most members are plain accessors, while a few forward to Module1
 * functions with the native pointer. Static members act on process-wide native values rather than
 * on one instance. Visibility and legend changes are stored as pending values rather than applied
 * at once. Cut-plane lookups chain through two dictionaries: from the selected plane to its
 * generator, then from the generator to its 1D evolution.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AtenaStudio_CoreInterface
{
	public partial class PostProcess : IDisposable
	{
		/// <summary>
		/// Native object handed to ColorScaleSettings and to the Module1 calls; every instance
		/// method here that reaches native code goes through it.
		/// </summary>
		private unsafe CCPostProcess* postProcessPtr;

		/// <summary>
		/// Saved ids for the scalar result. GetCurrentResultItemIndex subtracts one from the item
		/// id, so the initial 0 reads back as index -1.
		/// </summary>
		private int saved_request_id = 0;
		private int saved_item_id = 0;
		private int saved_output_loc_type = 0;

		/// <summary>
		/// The same three ids for the 1D evolution result, read back the same way.
		/// </summary>
		private int saved_evolution_1D_request_id = 0;
		private int saved_evolution_1D_item_id = 0;
		private int saved_evolution_1D_output_loc_type = 0;

		/// <summary>
		/// Vector and tensor results keep no item id, so GetCurrentResultItemIndex returns -1 for
		/// them.
		/// </summary>
		private int saved_vector_request_id = 0;
		private int saved_vector_output_loc_type = 0;

		private int saved_tensor_request_id = 0;
		private int saved_tensor_output_loc_type = 0;

		private bool lightsOn = false;
		private bool drawDeformedModel = false;
		private ModelViewStyle modelViewStyle = default(ModelViewStyle);
		private ModelViewStyle undeformedModelStyle = null;
		private bool isForcedToRedraw = false;

		/// <summary>
		/// Pending visibility requests are held by reference. Each one pairs with the NeedReset
		/// flag below, which its setter raises.
		/// </summary>
		private List<int> visibleGroupsTemp = null;
		private Dictionary<int, List<int>> visibleElementIDsTemp = null;
		private List<int> visibleNodeIDsTemp = null;

		private bool visibleGroupsNeedReset = false;
		private bool visibleElementsNeedReset = false;
		private bool visibleNodesNeedReset = false;


		/// <summary>
		/// Each result type has a future and a current legend string. SetResultLegendValueString
		/// writes only the future one.
		/// </summary>
		private string futureScalarLegendValueString;
		private string currentScalarLegendValueString;

		private string futureEvolution1DLegendValueString;
		private string currentEvolution1DLegendValueString;

		private string futureVectorLegendValueString;
		private string currentVectorLegendValueString;

		private string futureTensorLegendValueString;
		private string currentTensorLegendValueString;

		private float legendWidth = 0;
		private float legendHeight = 0;

		private double cutPlaneAxisScale;
		private double cutPlanesFontSize = 0;

		private bool updateCutPlanesFontSizeNeeded = false;
		private bool needToUpdatePlaneAnnotations = false;
		private bool needToRecalculatePlaneAnnotations = false;

		private bool cutsAutomaticUpdatePosition;

		private List<PlaneDefinition> cutPlanes = null;

		private PlaneDefinition selectedPlane = null;

		/// <summary>
		/// Both dictionaries are keyed by plane definition and the Selected getters index them
		/// directly, so the selected plane must be a key in each, or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<PlaneDefinition, PlaneAnnotation> cutPlaneAnnotations;
		private Dictionary<PlaneDefinition, PlanesGenerator> cutPlanesGenerators;

		/// <summary>
		/// This is the second link of the chain: the generator found through cutPlanesGenerators is
		/// the key here.
		/// </summary>
		private Dictionary<PlanesGenerator, Planes1DEvolution> cutPlanes1DEvolutions;

		private double evolutions1DDisplacement_Nx;
		private double evolutions1DDisplacement_Vy;
		private double evolutions1DDisplacement_Vz;
		private double evolutions1DDisplacement_Mx;
		private double evolutions1DDisplacement_My;
		private double evolutions1DDisplacement_Mz;
		private double evolutions1DDisplacement_Forces;
		private double evolutions1DDisplacement_Moments;

		/// <summary>
		/// The fixed displacement values start at zero and are exposed through getters only.
		/// </summary>
		private double evolutions1DFixedDisplacement_Nx = 0;
		private double evolutions1DFixedDisplacement_Vy = 0;
		private double evolutions1DFixedDisplacement_Vz = 0;
		private double evolutions1DFixedDisplacement_Mx = 0;
		private double evolutions1DFixedDisplacement_My = 0;
		private double evolutions1DFixedDisplacement_Mz = 0;
		private double evolutions1DFixedDisplacement_Forces;
		private double evolutions1DFixedDisplacement_Moments;

		private bool sameEvolution1DDisplacementForForces;
		private bool sameEvolution1DDisplacementForMoments;

		private double evolutions1DScale_Nx;
		private double evolutions1DScale_Vy;
		private double evolutions1DScale_Vz;
		private double evolutions1DScale_Mx;
		private double evolutions1DScale_My;
		private double evolutions1DScale_Mz;

		private bool clippingAutomaticUpdatePosition;

		private double absolutePlanesDeltaX;
		private double absolutePlanesDeltaY;
		private double absolutePlanesDeltaZ;
		private double relativePlanesDelta;
		private bool useRelativePlanesDelta;

		private double evolution1DDisplacementAxisX = 0.0;
		private double evolution1DDisplacementAxisY = 0.0;
		private double evolution1DDisplacementAxisZ = 0.0;
		/// <summary>
		/// Each drawing method runs its own Module1 routine. Immediate runs two in sequence, and a
		/// value not listed in the switch draws nothing.
		/// </summary>
		public static void RenderTestModel(OpenGLDrawingMethod method)
		{
			switch (method)
			{
			case OpenGLDrawingMethod.Immediate:
				Module1.hxi();
				Module1.hxh();
				break;
			case OpenGLDrawingMethod.DisplayLists:
				Module1.hxl();
				break;
			case OpenGLDrawingMethod.VertexArrays:
				Module1.hxm();
				break;
			case OpenGLDrawingMethod.VertexBufferObject:
				Module1.hxo();
				break;
			case OpenGLDrawingMethod.VBO_and_IBO:
				Module1.hxq();
				break;
			}
		}
		/// <summary>
		/// Reads an int through the static Module1.eci pointer. The setter writes through the same
		/// pointer, so the value is shared by all PostProcess instances.
		/// </summary>
		public static int GetMaxOutputRecordLength()
		{
			unsafe
			{
				return *Module1.eci;
			}
		}
		public static void SetMaxOutputRecordLength(int value)
		{
			unsafe
			{
				*Module1.eci = value;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsLicenseExpired()
		{
			// Any nonzero result from Module1.imh counts as expired.
			bool result = (Module1.imh() != 0) ? true : false;
			return result;
		}
		/// <summary>
		/// Stores the caller's list by reference and marks it pending, so later edits the caller
		/// makes to that list show through.
		/// </summary>
		public void SetVisibleDomainGroups(List<int> groupsToShow)
		{
			visibleGroupsTemp = groupsToShow;
			visibleGroupsNeedReset = true;
		}
		public void SetVisibleDomainElements(Dictionary<int, List<int>> elementIDs)
		{
			visibleElementIDsTemp = elementIDs;
			visibleElementsNeedReset = true;
		}
		public void SetVisibleDomainNodes(List<int> nodeIDs)
		{
			visibleNodeIDsTemp = nodeIDs;
			visibleNodesNeedReset = true;
		}
		/// <summary>
		/// Both dictionaries must be set before this call, or the loops throw
		/// NullReferenceException. The entries are disabled and hidden but stay in the
		/// dictionaries.
		/// </summary>
		public void TurnOffResultsComputedOnlyInPostProcessor()
		{
			foreach (var current in cutPlaneAnnotations.Values)
			{
				current.IsEnabled = false;
				current.IsShown = false;
			}
			foreach (var current2 in cutPlanes1DEvolutions.Values)
			{
				current2.IsEnabled = false;
				current2.IsShown = false;
			}
		}
		public bool UseRelativePlanesDelta
		{
			// U1 marshals the value as one byte for interop callers, as on each bool property in
			// this class.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return useRelativePlanesDelta;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				useRelativePlanesDelta = value;
			}
		}
		public double RelativePlanesDelta
		{
			get
			{
				return relativePlanesDelta;
			}
			set
			{
				relativePlanesDelta = value;
			}
		}
		public double AbsolutePlanesDeltaX
		{
			get
			{
				return absolutePlanesDeltaX;
			}
			set
			{
				absolutePlanesDeltaX = value;
			}
		}
		public double AbsolutePlanesDeltaY
		{
			get
			{
				return absolutePlanesDeltaY;
			}
			set
			{
				absolutePlanesDeltaY = value;
			}
		}
		public double AbsolutePlanesDeltaZ
		{
			get
			{
				return absolutePlanesDeltaZ;
			}
			set
			{
				absolutePlanesDeltaZ = value;
			}
		}
		/// <summary>
		/// In relative mode one fraction scales XSize; for example, relativePlanesDelta 0.1 with
		/// XSize 20 gives 2.0. In absolute mode the per-axis value is returned unchanged.
		/// </summary>
		public double PlanesDeltaX
		{
			get
			{
				double result;
				if (useRelativePlanesDelta)
				{
					double value = relativePlanesDelta;
					result = XSize * value;
				}
				else
				{
					result = absolutePlanesDeltaX;
				}
				return result;
			}
		}
		/// <summary>
		/// Same rule on the Y axis, using YSize and absolutePlanesDeltaY.
		/// </summary>
		public double PlanesDeltaY
		{
			get
			{
				double result;
				if (useRelativePlanesDelta)
				{
					double value = relativePlanesDelta;
					result = YSize * value;
				}
				else
				{
					result = absolutePlanesDeltaY;
				}
				return result;
			}
		}
		public double PlanesDeltaZ
		{
			get
			{
				double result;
				if (useRelativePlanesDelta)
				{
					double value = relativePlanesDelta;
					result = ZSize * value;
				}
				else
				{
					result = absolutePlanesDeltaZ;
				}
				return result;
			}
		}
		public bool IsForcedToRedraw
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return isForcedToRedraw;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				isForcedToRedraw = value;
			}
		}
		public ModelViewStyle GetModelViewStyle()
		{
			return modelViewStyle;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetColorScaleSettings(ColorScaleSettings colorScale)
		{
			bool result;
			unsafe
			{
				// Only the matching result type's iso-area and scale-type properties are updated.
				// Any other type, such as EVOLUTION_1D, only reaches the native call below.
				if (colorScale.ResultsType == ResultType.SCALARS)
				{
					ScalarDrawIsoAreas = colorScale.DrawIsoAreas;
					ScalarColorScaleType = colorScale.ColorScaleType;
				}
				else
				{
					if (colorScale.ResultsType == ResultType.VECTORS)
					{
						VectorDrawIsoAreas = colorScale.DrawIsoAreas;
						VectorColorScaleType = colorScale.ColorScaleType;
					}
					else
					{
						if (colorScale.ResultsType == ResultType.TENSORS)
						{
							TensorDrawIsoAreas = colorScale.DrawIsoAreas;
							TensorColorScaleType = colorScale.ColorScaleType;
						}
					}
				}
				// The result is whatever the settings object returns after being applied to the
				// native object.
				result = colorScale.SetColorScaleInPostProcessObject(postProcessPtr);
			}
			return result;
		}
		/// <summary>
		/// Builds a new settings object from the native pointer on every call instead of caching
		/// one.
		/// </summary>
		public ColorScaleSettings GetColorScaleSettings(ResultType resultType, ColorScaleTypes type, [MarshalAs(UnmanagedType.U1)] bool drawIsoAreas)
		{
			ColorScaleSettings result;
			unsafe
			{
				result = new ColorScaleSettings(postProcessPtr, type, drawIsoAreas, resultType);
			}
			return result;
		}
		public ColorScaleSettings GetColorScaleSettings(ResultType resultType)
		{
			ColorScaleSettings result;
			unsafe
			{
				result = new ColorScaleSettings(postProcessPtr, resultType);
			}
			return result;
		}
		public bool AnyEnabledCutPlane
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				// A null or empty list gives false, and the loop stops at the first enabled plane.
				if (cutPlanes != null && cutPlanes.Count > 0)
				{
					using (List<PlaneDefinition>.Enumerator enumerator = cutPlanes.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							if (enumerator.Current.IsEnabled)
							{
								result = true;
								return result;
							}
						}
					}
				}
				result = false;
				return result;
			}
		}
		public bool LightsOn
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return lightsOn;
			}
		}
		public double CutPlanesFontSize
		{
			get
			{
				return cutPlanesFontSize;
			}
			private set
			{
				cutPlanesFontSize = value;
			}
		}
		public bool DrawDeformedModel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return drawDeformedModel;
			}
		}
		public ModelViewStyle GetUndeformedModelStyle()
		{
			return undeformedModelStyle;
		}
		/// <summary>
		/// Raises all three flags without replacing the stored lists, so the lists already held are
		/// marked pending again.
		/// </summary>
		public void ResetVisibleGroups()
		{
			visibleNodesNeedReset = true;
			visibleElementsNeedReset = true;
			visibleGroupsNeedReset = true;
		}
		/// <summary>
		/// Passes the enum name from ToString to the string overload, so each enum name must match
		/// a string that overload accepts.
		/// </summary>
		public static List<string> GetDataTypesForLocation(DataLocation location, DataFormat format)
		{
			return GetDataTypesForLocation(location.ToString(), format);
		}
		public static List<string> GetItemsForDataType(string dataType, DataLocation location, out bool lockTaken)
		{
			return GetItemsForDataType(dataType, location.ToString(), out lockTaken);
		}
		/// <summary>
		/// Result types other than the four listed are ignored.
		/// </summary>
		public void SetResultLegendValueString(ResultType resultType, string legendString)
		{
			switch (resultType)
			{
			case ResultType.SCALARS:
				futureScalarLegendValueString = legendString;
				break;
			case ResultType.EVOLUTION_1D:
				futureEvolution1DLegendValueString = legendString;
				break;
			case ResultType.VECTORS:
				futureVectorLegendValueString = legendString;
				break;
			case ResultType.TENSORS:
				futureTensorLegendValueString = legendString;
				break;
			}
		}
		/// <summary>
		/// The saved int is cast straight to DataLocation. Result types not listed give
		/// DataLocation.NONE.
		/// </summary>
		public DataLocation GetCurrentResultDataLocation(ResultType resultType)
		{
			DataLocation result;
			switch (resultType)
			{
			case ResultType.SCALARS:
				result = (DataLocation)saved_output_loc_type;
				return result;
			case ResultType.EVOLUTION_1D:
				result = (DataLocation)saved_evolution_1D_output_loc_type;
				return result;
			case ResultType.VECTORS:
				result = (DataLocation)saved_vector_output_loc_type;
				return result;
			case ResultType.TENSORS:
				result = (DataLocation)saved_tensor_output_loc_type;
				return result;
			}
			result = DataLocation.NONE;
			return result;
		}
		/// <summary>
		/// Subtracts one to turn the saved id into an index: saved_item_id 3 gives 2, and the
		/// initial 0 gives -1. Vectors and tensors fall through to -1.
		/// </summary>
		public int GetCurrentResultItemIndex(ResultType resultType)
		{
			int result;
			switch (resultType)
			{
			case ResultType.SCALARS:
				result = saved_item_id - 1;
				return result;
			case ResultType.EVOLUTION_1D:
				result = saved_evolution_1D_item_id - 1;
				return result;
			}
			result = -1;
			return result;
		}
		public double Evolution1DDisplacementAxisX
		{
			get
			{
				return evolution1DDisplacementAxisX;
			}
			set
			{
				evolution1DDisplacementAxisX = value;
			}
		}
		public double Evolution1DDisplacementAxisY
		{
			get
			{
				return evolution1DDisplacementAxisY;
			}
			set
			{
				evolution1DDisplacementAxisY = value;
			}
		}
		public double Evolution1DDisplacementAxisZ
		{
			get
			{
				return evolution1DDisplacementAxisZ;
			}
			set
			{
				evolution1DDisplacementAxisZ = value;
			}
		}
		public bool ClippingAutomaticUpdatePosition
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return clippingAutomaticUpdatePosition;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				clippingAutomaticUpdatePosition = value;
			}
		}
		public List<PlaneDefinition> GetCutPlanes()
		{
			return cutPlanes;
		}
		public void ClearIntersectionInfo(int id)
		{
			unsafe
			{
				Module1.imt(postProcessPtr, id);
			}
		}
		public PlaneDefinition SelectedPlane
		{
			get
			{
				return selectedPlane;
			}
			set
			{
				selectedPlane = value;
			}
		}
		public bool CutsAutomaticUpdatePosition
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return cutsAutomaticUpdatePosition;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				cutsAutomaticUpdatePosition = value;
			}
		}
		public Dictionary<PlaneDefinition, PlanesGenerator> GetCutPlanesGenerators()
		{
			return cutPlanesGenerators;
		}
		public PlanesGenerator SelectedPlanesGenerator
		{
			get
			{
				// With no selected plane this returns null; otherwise the indexer throws if the
				// plane has no generator entry.
				PlaneDefinition planeDefinition = selectedPlane;
				PlanesGenerator result;
				if (planeDefinition != null)
				{
					PlaneDefinition key = planeDefinition;
					result = cutPlanesGenerators[key];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public Dictionary<PlaneDefinition, PlaneAnnotation> GetCutPlaneAnnotations()
		{
			return cutPlaneAnnotations;
		}
		public void SetCutPlaneAnnotations(Dictionary<PlaneDefinition, PlaneAnnotation> annotations)
		{
			cutPlaneAnnotations = annotations;
		}
		/// <summary>
		/// Passes the flag and setFlag to Module1.imw along with the native pointer and a trailing
		/// 0.
		/// </summary>
		private void changeFlagForAllNodes(uint flag, int setFlag)
		{
			unsafe
			{
				Module1.imw(postProcessPtr, flag, setFlag, 0);
			}
		}
		/// <summary>
		/// An arrow length of 10 gives a font size of 7.0. Lengths below 1.0 leave the previous
		/// size unchanged.
		/// </summary>
		public void UpdateCutPlanesFontSize()
		{
			double argumentX = getArrowLengthOfFirstEnabledCutPlane();
			if (argumentX >= 1.0)
			{
				CutPlanesFontSize = argumentX * 0.7;
			}
		}
		public PlaneAnnotation SelectedPlaneAnnotation
		{
			get
			{
				PlaneDefinition planeDefinition = selectedPlane;
				PlaneAnnotation result;
				if (planeDefinition != null)
				{
					PlaneDefinition key = planeDefinition;
					result = cutPlaneAnnotations[key];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public float LegendWidth
		{
			get
			{
				return legendWidth;
			}
			set
			{
				legendWidth = value;
			}
		}
		public float LegendHeight
		{
			get
			{
				return legendHeight;
			}
			set
			{
				legendHeight = value;
			}
		}
		public double CutPlaneAxisScale
		{
			get
			{
				return cutPlaneAxisScale;
			}
			set
			{
				cutPlaneAxisScale = value;
			}
		}
		public bool UpdateCutPlanesFontSizeNeeded
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return updateCutPlanesFontSizeNeeded;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				updateCutPlanesFontSizeNeeded = value;
			}
		}
		public bool NeedToUpdatePlaneAnnotations
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return needToUpdatePlaneAnnotations;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				needToUpdatePlaneAnnotations = value;
			}
		}
		public bool NeedToRecalculatePlaneAnnotations
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return needToRecalculatePlaneAnnotations;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				needToRecalculatePlaneAnnotations = value;
			}
		}
		public Dictionary<PlanesGenerator, Planes1DEvolution> GetCutPlanes1DEvolutions()
		{
			return cutPlanes1DEvolutions;
		}
		public void SetCutPlane1DEvolutions(Dictionary<PlanesGenerator, Planes1DEvolution> planes1DEvolutions)
		{
			cutPlanes1DEvolutions = planes1DEvolutions;
		}
		public Planes1DEvolution SelectedPlanes1DEvolution
		{
			get
			{
				Planes1DEvolution result;
				// Reads SelectedPlanesGenerator twice, so both lookups run twice. The generator
				// found must also be a key in cutPlanes1DEvolutions.
				if (SelectedPlanesGenerator != null)
				{
					result = cutPlanes1DEvolutions[SelectedPlanesGenerator];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public double Evolutions1DDisplacement_Nx
		{
			get
			{
				return evolutions1DDisplacement_Nx;
			}
		}
		public double Evolutions1DDisplacement_Vy
		{
			get
			{
				return evolutions1DDisplacement_Vy;
			}
		}
		public double Evolutions1DDisplacement_Vz
		{
			get
			{
				return evolutions1DDisplacement_Vz;
			}
		}
		public double Evolutions1DDisplacement_Mx
		{
			get
			{
				return evolutions1DDisplacement_Mx;
			}
		}
		public double Evolutions1DDisplacement_My
		{
			get
			{
				return evolutions1DDisplacement_My;
			}
		}
		public double Evolutions1DDisplacement_Mz
		{
			get
			{
				return evolutions1DDisplacement_Mz;
			}
		}
		public double Evolutions1DDisplacement_Forces
		{
			get
			{
				return evolutions1DDisplacement_Forces;
			}
		}
		public double Evolutions1DDisplacement_Moments
		{
			get
			{
				return evolutions1DDisplacement_Moments;
			}
		}
		public double Evolutions1DFixedDisplacement_Nx
		{
			get
			{
				return evolutions1DFixedDisplacement_Nx;
			}
		}
		public double Evolutions1DFixedDisplacement_Vy
		{
			get
			{
				return evolutions1DFixedDisplacement_Vy;
			}
		}
		public double Evolutions1DFixedDisplacement_Vz
		{
			get
			{
				return evolutions1DFixedDisplacement_Vz;
			}
		}
		public double Evolutions1DFixedDisplacement_Mx
		{
			get
			{
				return evolutions1DFixedDisplacement_Mx;
			}
		}
		public double Evolutions1DFixedDisplacement_My
		{
			get
			{
				return evolutions1DFixedDisplacement_My;
			}
		}
		public double Evolutions1DFixedDisplacement_Mz
		{
			get
			{
				return evolutions1DFixedDisplacement_Mz;
			}
		}
		public double Evolutions1DFixedDisplacement_Forces
		{
			get
			{
				return evolutions1DFixedDisplacement_Forces;
			}
		}
		public double Evolutions1DFixedDisplacement_Moments
		{
			get
			{
				return evolutions1DFixedDisplacement_Moments;
			}
		}
		public double Evolutions1DScale_Nx
		{
			get
			{
				return evolutions1DScale_Nx;
			}
			set
			{
				evolutions1DScale_Nx = value;
			}
		}
		public double Evolutions1DScale_Vy
		{
			get
			{
				return evolutions1DScale_Vy;
			}
			set
			{
				evolutions1DScale_Vy = value;
			}
		}
		public double Evolutions1DScale_Vz
		{
			get
			{
				return evolutions1DScale_Vz;
			}
			set
			{
				evolutions1DScale_Vz = value;
			}
		}
		public double Evolutions1DScale_Mx
		{
			get
			{
				return evolutions1DScale_Mx;
			}
			set
			{
				evolutions1DScale_Mx = value;
			}
		}
		public double Evolutions1DScale_My
		{
			get
			{
				return evolutions1DScale_My;
			}
			set
			{
				evolutions1DScale_My = value;
			}
		}
		public double Evolutions1DScale_Mz
		{
			get
			{
				return evolutions1DScale_Mz;
			}
			set
			{
				evolutions1DScale_Mz = value;
			}
		}
		public bool SameEvolution1DDisplacementForForces
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return sameEvolution1DDisplacementForForces;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				sameEvolution1DDisplacementForForces = value;
			}
		}
		public bool SameEvolution1DDisplacementForMoments
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return sameEvolution1DDisplacementForMoments;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				sameEvolution1DDisplacementForMoments = value;
			}
		}
		/// <summary>
		/// Converts the enum to its name and delegates to the string overload.
		/// </summary>
		public static int getRequestId(string dataType, DataLocation location)
		{
			return getRequestId(dataType, location.ToString());
		}
		private void initCutPlaneLegendPosition(PlaneAnnotation plane)
		{
			// Gives a new annotation a fixed starting legend position.
			plane.LegendX = 50.0;
			plane.LegendY = -50.0;
		}
		/// <summary>
		/// Only the disposing path calls mcs; a call with false does nothing here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				mcs();
			}
		}
		public void Dispose()
		{
			// GC.SuppressFinalize then tells the runtime to skip finalization for this object.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
