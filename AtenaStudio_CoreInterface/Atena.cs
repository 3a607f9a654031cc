/*
 * Declares fixed-size opaque value types that hold native C++ objects, and the shutdown machinery
 * that runs registered callbacks when the application domain unloads or the process exits. Each
 * block struct reserves exactly the byte count given by its StructLayout Size. Its single long
 * field is private, so the blocks act as opaque storage reached through pointers, as the Assign
 * and Reset signatures show. ModuleUninitializer is a stack of EventHandler delegates guarded by a
 * lock. AddHandler pushes callbacks, and SingletonDomainUnload replays them in last-in, first-out
 * order.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

/// <summary>
/// Size=48 makes the struct occupy 48 bytes even though its only declared field is an 8-byte long,
/// so the remaining 40 bytes exist only as layout space.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=48)]
[NativeCppClass]
unsafe internal struct CAtenaVersion
{
	// Fields
	private long data;

	#region Method __copy_ctor
	/// <summary>
	/// Declared extern with no body, so the implementation lives outside this managed code; both
	/// pointers must refer to live 48-byte CAtenaVersion blocks.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	public extern static void Assign(CAtenaVersion* target, CAtenaVersion* source);
	#endregion

	#region Method __dtor
	/// <summary>
	/// Implemented outside managed code like Assign, and takes only the pointer to the block being
	/// torn down.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	public extern static void Reset(CAtenaVersion* target);
	#endregion
}

namespace ATL {
/// <summary>
/// Here Size=8 matches the long field exactly, so unlike the larger blocks every byte is covered by
/// the declared field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
[NativeCppClass]
unsafe internal struct NativeBlock8
{
	// Fields
	private long data;

	#region Method __copy_ctor
	[MethodImpl(MethodImplOptions.PreserveSig)]
	public extern static void Assign(NativeBlock8* target, NativeBlock8* source);
	#endregion

	#region Method __dtor
	[MethodImpl(MethodImplOptions.PreserveSig)]
	public extern static void Reset(NativeBlock8* target);
	#endregion
}
}

namespace ModuleShutdown {
internal class ModuleUninitializer : Stack
{
	// Fields
	private static object @lock;
	/// <summary>
	/// The only instance, created in the static constructor; the private constructor keeps other
	/// code from making more.
	/// </summary>
	internal static ModuleUninitializer _ModuleUninitializer;

	[SecurityCritical]
	static ModuleUninitializer()
	{
		// The lock is created before the instance, so it already exists when any caller reaches
		// AddHandler through _ModuleUninitializer.
		@lock = new object();
		_ModuleUninitializer = new ModuleUninitializer();
	}

	[SecuritySafeCritical]
	private ModuleUninitializer()
	{
		// One delegate is attached to both DomainUnload and ProcessExit, so whichever event the
		// runtime raises triggers the same replay of the stack.
		EventHandler handler = new EventHandler(SingletonDomainUnload);
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	[SecuritySafeCritical]
	internal void AddHandler(EventHandler handler)
	{
		bool lockTaken = false;
		// Marks the following try as a constrained execution region, so the finally that releases
		// the lock is prepared in advance and can run even under resource pressure.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// The ref overload sets lockTaken only once the lock is actually held, so the finally
			// exits only in that case, even if an exception arrives during acquisition.
			Monitor.Enter(@lock, ref lockTaken);
			// Prepares the handler ahead of time, so invoking it during unload does not depend on
			// compiling it at that moment.
			RuntimeHelpers.PrepareDelegate(handler);
			// Enumerating a Stack yields the newest entry first, so pushing A then B makes the
			// unload call B and then A.
			Push(handler);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(@lock);
			}
		}
	}

	[SecurityCritical]
	[PrePrepareMethod]
	private void SingletonDomainUnload(object source, EventArgs arguments)
	{
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			Monitor.Enter(@lock, ref lockTaken);
			// If a handler throws, the loop stops and the remaining handlers are skipped, while
			// the finally still releases the lock.
			foreach (EventHandler handler in this)
			{
				handler(source, arguments);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(@lock);
			}
		}
	}
}

[Serializable]
internal class OpenMPWithMultipleAppdomainsException : Exception
{
	public OpenMPWithMultipleAppdomainsException()
	{
	}

	protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
}

/// <summary>
/// The number in each NativeBlock name equals its Size, so this one reserves 26 bytes;
/// UnsafeValueType marks it for the runtime's buffer-overrun checks.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=26)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock26
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=116)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock116
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=118)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock118
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=120)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock120
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=122)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock122
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=27)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock27
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=126)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock126
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=134)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock134
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=28)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock28
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=29)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock29
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=30)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock30
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=31)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock31
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=174)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock174
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=32)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock32
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=33)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock33
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=34)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock34
{
	// Fields
	private long data;
}

/// <summary>
/// At 204 bytes, the long field covers the first 8 and the other 196 are layout space only.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=204)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock204
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=35)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock35
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=212)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock212
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=36)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock36
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=220)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock220
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=224)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock224
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=37)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock37
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=38)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock38
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=39)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock39
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=248)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock248
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock40
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=41)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock41
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=42)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock42
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=43)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock43
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=44)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock44
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=45)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock45
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=47)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock47
{
	// Fields
	private long data;
}

/// <summary>
/// Has the same 48-byte size as CAtenaVersion but declares no Assign or Reset entry points.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=48)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock48
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=49)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock49
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=50)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock50
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=51)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock51
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=52)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock52
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=53)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock53
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=54)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock54
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=55)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock55
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=56)]
[UnsafeValueType]
[NativeCppClass]
unsafe internal struct NativeBlock56
{
	// Fields
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size=57)]
[NativeCppClass]
[UnsafeValueType]
unsafe internal struct NativeBlock57
{
	// Fields
	private long data;
}
