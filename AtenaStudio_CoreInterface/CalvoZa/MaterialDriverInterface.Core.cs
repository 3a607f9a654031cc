using NMDNET;
using System;
using System.Globalization;
using System.Linq;

namespace CalvoZa
{
	public partial class MaterialDriverInterface
	{
		/// <summary>
		/// Creates the interface for a material point of the given problem size (1, 2, 3, 4 or 6 components)
		/// </summary>
		public MaterialDriverInterface(int problemSize)
		{
			// Only stored here; an unsupported size is rejected later by createMaterial, not by
			// the constructor.
			_problemSize = problemSize;
		}

		/// <summary>
		/// Creates the material from its name and details and a material point of the problem size with its driver
		/// </summary>
		unsafe private bool createMaterial()
		{
			// Freeing first lets createMaterial run again for a new name or details without
			// keeping the old material, point and drivers. On any failure below, the old objects
			// are already gone.
			releaseMaterial();
			// A null component map means the size is unsupported. The check runs before any native
			// object is created.
			if (MaterialCore.ComponentMap(_problemSize) == null)
			{
				_errorMsg = "Problem size " + _problemSize + " is not supported";
				return false;
			}
			string error;
			_material_ptr = MaterialCore.CreateMaterial(_materialName, _materialDetails, out error);
			if (_material_ptr == null)
			{
				_errorMsg = error;
				return false;
			}
			// The point is built on the material just created, so releaseMaterial frees the point
			// before the material.
			_materialPoint_ptr = MaterialCore.CreateMaterPoint(_material_ptr, _problemSize);
			// Exactly one driver field is set for each size. Any size that passed the map check
			// other than 1 to 4 gets the ValueHandle driver.
			switch (_problemSize)
			{
				case 1: _1DmaterialDriver_ptr = MaterialCore.CreateDriver<RefHandle>(_materialPoint_ptr); break;
				case 2: _2DInterfaceMaterialDriver_ptr = MaterialCore.CreateDriver<LongHandle>(_materialPoint_ptr); break;
				case 3: _planeStressMaterialDriver_ptr = MaterialCore.CreateDriver<TokenHandle>(_materialPoint_ptr); break;
				case 4: _planeStrainMaterialDriver_ptr = MaterialCore.CreateDriver<ScopeHandle>(_materialPoint_ptr); break;
				default: _3DmaterialDriver_ptr = MaterialCore.CreateDriver<ValueHandle>(_materialPoint_ptr); break;
			}
			// The data output is refreshed at once, so it never shows values from a previous
			// material.
			setDataOutput();
			return true;
		}

		/// <summary>
		/// Adds a function to the task's model, where it stays when the material is created again
		/// </summary>
		unsafe public bool addFunction(int id, string name, string type, string details)
		{
			// The model is created on first use and releaseMaterial does not touch it, so added
			// functions survive createMaterial. Only releaseResources frees it.
			if (_FEModel_ptr == null)
				_FEModel_ptr = NativeCore.CreateFEModel();
			return NativeCore.AddFunction(_FEModel_ptr, id, name, type, details, out _errorMsg);
		}

		/// <summary>
		/// Returns false with a message when no material is loaded; otherwise it writes straight
		/// into the native material.
		/// </summary>
		unsafe public bool setCrackBandValue(double crackBand)
		{
			if (_material_ptr == null)
			{
				_errorMsg = "No material loaded";
				return false;
			}
			_material_ptr->CrackBand = crackBand;
			return true;
		}

		/// <summary>
		/// Computes one increment: components with fixedStrains true take the strain increment, the others the stress increment.
		/// Fills EpsIncrementResult, SigIncrementResult, LastStressError and the data output.
		/// </summary>
		unsafe public bool compute(bool[] fixedStrains, double[] epsIncrement, double[] sigIncrement, int maxIterations, int tangentStiffness)
		{
			if (_materialPoint_ptr == null)
			{
				_errorMsg = "No material loaded";
				return false;
			}
			// The result arrays are replaced on every call, even when the increment then fails, so
			// results from an earlier increment are not kept.
			_epsIncrementResult = new double[_problemSize];
			_sigIncrementResult = new double[_problemSize];
			_lastStressError = new double[_problemSize];
			// A false return is reported as a singular stiffness. The data output then keeps the
			// last successful state.
			if (!MaterialCore.Compute(_materialPoint_ptr, fixedStrains, epsIncrement, sigIncrement, _epsIncrementResult, _sigIncrementResult, _lastStressError))
			{
				_errorMsg = "The increment can't be solved: singular stiffness";
				return false;
			}
			setDataOutput();
			return true;
		}

		/// <summary>
		/// Total strain and stress of the point, the components of the problem size
		/// </summary>
		unsafe private void setDataOutput()
		{
			// The map picks the components of this problem size out of the full set. Labels and
			// values go through the same map, so they stay aligned.
			int[] map = MaterialCore.ComponentMap(_problemSize);
			_dataItemLabels = new[] { "Engineering Strain", "Stress" };
			_dataLabels = new[] { map.Select(i => MaterialCore.StrainLabels[i]).ToArray(), map.Select(i => MaterialCore.StressLabels[i]).ToArray() };
			_dataTypes = new[] { map.Select(i => true).ToArray(), map.Select(i => true).ToArray() };
			string[] strain = new string[map.Length], stress = new string[map.Length];
			for (int i = 0; i < map.Length; i++)
			{
				// "R" with the invariant culture gives text that parses back to the same double in
				// any locale; 0.1 stays "0.1", never "0,1".
				strain[i] = _materialPoint_ptr->Strain[map[i]].ToString("R", CultureInfo.InvariantCulture);
				stress[i] = _materialPoint_ptr->Stress[map[i]].ToString("R", CultureInfo.InvariantCulture);
			}
			_dataValues = new[] { strain, stress };
		}

		unsafe private void releaseResources()
		{
			releaseMaterial();
			if (_FEModel_ptr != null)
				NativeCore.ReleaseFEModel(_FEModel_ptr);
			_FEModel_ptr = null;
		}

		unsafe private void releaseMaterial()
		{
			// Free is called on all five drivers although only one is set. The order is drivers,
			// then point, then material, the reverse of creation. Nulling the fields afterwards
			// makes the null checks elsewhere report "No material loaded".
			MaterialCore.Free(_1DmaterialDriver_ptr);
			MaterialCore.Free(_2DInterfaceMaterialDriver_ptr);
			MaterialCore.Free(_planeStressMaterialDriver_ptr);
			MaterialCore.Free(_planeStrainMaterialDriver_ptr);
			MaterialCore.Free(_3DmaterialDriver_ptr);
			MaterialCore.Free(_materialPoint_ptr);
			MaterialCore.Free(_material_ptr);
			_1DmaterialDriver_ptr = null;
			_2DInterfaceMaterialDriver_ptr = null;
			_planeStressMaterialDriver_ptr = null;
			_planeStrainMaterialDriver_ptr = null;
			_3DmaterialDriver_ptr = null;
			_materialPoint_ptr = null;
			_material_ptr = null;
		}
	}
}
