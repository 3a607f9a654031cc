using NMDNET;
using System;

namespace CalvoZa
{
	/// <summary>
	/// This is the main material driver interface (MDI) to work with material drivers
	/// </summary>
	public partial class MaterialDriverInterface : IDisposable
	{
		private string _errorMsg;

		/// <summary>
		/// Name of the loaded material
		/// </summary>
		private string _materialName;
		/// <summary>
		/// Detailed definition of the loaded material
		/// </summary>
		private string _materialDetails;
		/// <summary>
		/// Current selected idealisation of the loaded material
		/// </summary>
		private int _idealization;

		/// <summary>
		/// Records whether Idealization was ever assigned, because the default 0 of _idealization
		/// cannot tell an unset value from an explicit 0.
		/// </summary>
		private bool _ideal_set = false;

		/// <summary>
		/// The CoreLib property ProblemSize
		/// </summary>
		private int _problemSize;


		//ptrs
		//==============================

		/// <summary>
		/// Pointer to material class
		/// </summary>
		unsafe private CCMaterial* _material_ptr;

		/// <summary>
		/// Pointer to FEmodel class
		/// </summary>
		unsafe private CCFEModel* _FEModel_ptr;

		/// <summary>
		/// Pointer to material point
		/// </summary>
		unsafe private CCSimpleMaterPoint* _materialPoint_ptr;

		/// <summary>
		/// Any normal material driver functionality
		/// </summary>
		unsafe private RefHandle* _1DmaterialDriver_ptr;

		/// <summary>
		/// Cohesive (2D interface) material driver functionality
		/// </summary>
		unsafe private LongHandle* _2DInterfaceMaterialDriver_ptr;

		/// <summary>
		/// Plane stress material driver
		/// </summary>
		unsafe private TokenHandle* _planeStressMaterialDriver_ptr;

		/// <summary>
		/// Plane strain material driver
		/// </summary>
		unsafe private ScopeHandle* _planeStrainMaterialDriver_ptr;

		/// <summary>
		/// Three-dimensional material driver
		/// </summary>
		unsafe private ValueHandle* _3DmaterialDriver_ptr;

		/// <summary>
		/// This property makes the global definition of the project available to the material model.
		/// </summary>
		double value;

		//================================

		#region IToCoreParameters implementation
		/// <summary>
		/// Add material information to the material driver interface
		/// </summary>
		/// <param name="name">Name of the loaded material</param>
		/// <param name="details">Detailed definition of the loaded material</param>
		/// <returns>Success of the implementation</returns>
		public bool setMaterialData(string name, string details)
		{
			// Both fields are stored before createMaterial runs, so they stay assigned even when
			// it returns false.
			_materialName = name;
			_materialDetails = details;

			return createMaterial();
		}

		/// <summary>
		/// This property makes the global definition of the project available to the material model.
		/// </summary>
		public double Value
		{
			get
			{
				return value;
			}
			set{
				// this. is required here. The backing field shares the name value with the
				// setter's implicit parameter, and without it the line would assign the parameter
				// to itself.
				this.value = value;
			}
		}

		/// <summary>
		/// Any error during the implementation
		/// </summary>
		public string ErrorMsg
		{
			get
			{
				return _errorMsg;
			}
			set
			{
				_errorMsg = value;
			}
		}
		#endregion


		#region IReturnCoreParameters implementation
		private double[] _epsIncrementResult;
		/// <summary>
		/// This array stores the returned strain increment to update the current trial strain in step Fortran for generalised scripting codes only
		/// </summary>
		public double[] EpsIncrementResult
		{
			get
			{
				// This getter, like the other result getters, returns the stored array itself
				// rather than a copy. A caller writing into it changes what every later caller
				// reads.
				return _epsIncrementResult;
			}
		}

		private double[] _sigIncrementResult;
		/// <summary>
		/// This array stores the returned stress increment to update the current trial strain in step Fortran for standard material drivers only
		/// The size of the array depends on the problem size selected
		/// </summary>
		public double[] SigIncrementResult
		{
			get
			{
				return _sigIncrementResult;
			}
		}

		private string[] _dataItemLabels;
		/// <summary>
		/// If the addData function call was used during the step, the labels of the data to be output
		/// </summary>
		public string[] DataItemLabels
		{
			get
			{
				return _dataItemLabels;
			}
		}

		private bool[][] _dataTypes;
		/// <summary>
		/// The types of the data to be output.
		/// </summary>
		public bool[][] DataTypes
		{
			get
			{
				return _dataTypes;
			}
		}

		private string[][] _dataLabels;
		/// <summary>
		/// The labels of each component of the data to be output
		/// </summary>
		public string[][] DataLabels
		{
			get
			{
				return _dataLabels;
			}
		}

		private string[][] _dataValues;

		/// <summary>
		/// The values of each data component, stored in string form
		/// </summary>
		public string[][] DataValues
		{
			get
			{
				return _dataValues;

			}
		}
		
		/// <summary>
		/// This property sets the selected idealisation to the material
		/// </summary>
		public int Idealization
		{
			get
			{
				return _idealization;
			}
			set
			{
				_idealization = value;
				// The flag is set on every assignment, including 0 or a repeat of the current
				// value.
				_ideal_set = true;
			}
		}

		/// <summary>
		/// This property specifies the size of the material driver
		/// </summary>
		public int ProblemSize
		{
			get { return _problemSize; }
			set { _problemSize = value; }
		}

		/// <summary>
		/// Stress errors in the last step calculations
		/// </summary>
		private double[] _lastStressError;

		/// <summary>
		/// The errors in the stress calculated in the last step
		/// </summary>
		public double[] LastStressError
		{
			get { return _lastStressError; }
		}
		#endregion


#region IDisposable Support
protected virtual void Dispose(bool disposing)
{
// releaseResources runs only on the disposing path, so with false this implementation frees none
// of the native pointers.
if (disposing)
{
releaseResources();
}
}

public void Dispose()
{
Dispose(true);
// This comes after Dispose(true), so finalization is suppressed only once the release completes.
// If releaseResources throws, the object stays finalizable.
GC.SuppressFinalize(this);
}
#endregion

	}
}
