// Stand-in for the C++ runtime types (std::, ATL, CRT) that the native GARBELIA layer names.
using System;
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>
	/// Every struct in this file is empty, so sizeof gives 1 and no field can be read, whatever
	/// layout the native type it names has.
	/// </summary>
	public unsafe struct _Container_base0
	{
	}

	public unsafe struct _Equal_allocators
	{
	}

	public unsafe struct _Iterator_base0
	{
	}

	public unsafe struct _One_then_variadic_args_t
	{
	}

	public unsafe struct _Zero_then_variadic_args_t
	{
	}

	public unsafe struct Allocator16
	{
	}

	public unsafe struct Allocator24
	{
	}

	public unsafe struct Allocator4
	{
	}

	public unsafe struct Allocator4Base
	{
	}

	public unsafe struct AllocatorElem
	{
	}

	public unsafe struct AllocatorHolder
	{
	}

	public unsafe struct AllocatorLo
	{
	}

	public unsafe struct AllocatorLu
	{
	}

	public unsafe struct AllocatorLz
	{
	}

	public unsafe struct AllocatorMe
	{
	}

	public unsafe struct AllocatorMj
	{
	}

	public unsafe struct AllocatorRef
	{
	}

	public unsafe struct ArcAllocator
	{
	}

	public unsafe struct ConstructorHelper
	{
	}

	public unsafe struct ContainerIterator
	{
	}

	public unsafe struct FrameMemberAllocator
	{
	}

	public unsafe struct FrameMemberVectorBase
	{
	}

	public unsafe struct FrameNodeAllocator
	{
	}

	public unsafe struct FrameNodeVectorBase
	{
	}

	public unsafe struct GenerationBlock
	{
	}

	public unsafe struct GnAllocator
	{
	}

	public unsafe struct GroupBlock
	{
	}

	public unsafe struct gw
	{
	}

	public unsafe struct HashBlock
	{
	}

	public unsafe struct HeldBlock
	{
	}

	public unsafe struct HitBlock
	{
	}

	public unsafe struct HiveBlock
	{
	}

	public unsafe struct ib
	{
	}

	public unsafe struct ic
	{
	}

	public unsafe struct ie
	{
	}

	public unsafe struct KernelBlock
	{
	}

	public unsafe struct KeyBlock
	{
	}

	public unsafe struct KeyEntryBlock
	{
	}

	public unsafe struct kn
	{
	}

	public unsafe struct ko
	{
	}

	public unsafe struct LexBlock
	{
	}

	public unsafe struct lf
	{
	}

	public unsafe struct lg
	{
	}

	public unsafe struct ListBlock
	{
	}

	public unsafe struct MarkerBlock
	{
	}

	public unsafe struct MatrixBlock
	{
	}

	public unsafe struct MemberAllocator
	{
	}

	public unsafe struct MemberAllocatorPair
	{
	}

	public unsafe struct MemberListGuard
	{
	}

	public unsafe struct MemoryBlock
	{
	}

	public unsafe struct MetaBlock
	{
	}

	public unsafe struct NativeRecord24F
	{
	}

	public unsafe struct NativeRecord24G
	{
	}

	public unsafe struct NativeRecord24H
	{
	}

	public unsafe struct NativeRecord24T
	{
	}

	public unsafe struct NativeRecord24U
	{
	}

	public unsafe struct NativeRecord24V
	{
	}

	public unsafe struct NodeAllocator
	{
	}

	public unsafe struct NodeAllocatorPair
	{
	}

	public unsafe struct NodeListGuard
	{
	}

	public unsafe struct OwnedBlock
	{
	}

	public unsafe struct PlaneAllocator
	{
	}

	public unsafe struct PlaneBlock
	{
	}

	public unsafe struct PointAllocator
	{
	}

	public unsafe struct RawCount
	{
	}

	public unsafe struct RawIndex
	{
	}

	public unsafe struct VectorLr
	{
	}

	public unsafe struct VectorLw
	{
	}

	public unsafe struct VectorMb
	{
	}

	public unsafe struct VectorMd
	{
	}

	public unsafe struct VectorMl
	{
	}

	public unsafe struct VectorTraits16
	{
	}

}

public unsafe struct AllocatorHolder
{
}

public unsafe struct AllocatorRef
{
}

public unsafe struct ConstructorHelper
{
}

public unsafe struct CStringArray
{
}

public unsafe struct Element
{
}

public unsafe struct ElementAllocator
{
}

public unsafe struct HWND__
{
}

public unsafe struct IAtlStringMgr
{
}

public unsafe struct LineSegAllocator
{
}

public unsafe struct LineSegBase
{
}

public unsafe struct NativeRecord24AA
{
}

public unsafe struct NativeRecord24AB
{
}

public unsafe struct NativeRecord24AC
{
}

public unsafe struct NativeRecord24AD
{
}

public unsafe struct NativeRecord24B
{
}

public unsafe struct NativeRecord24C
{
}

public unsafe struct NativeRecord24D
{
}

public unsafe struct NativeRecord24F
{
}

public unsafe struct NativeRecord24O
{
}

public unsafe struct NativeRecord24P
{
}

public unsafe struct NativeRecord24Q
{
}

public unsafe struct NativeRecord24R
{
}

public unsafe struct NativeRecord24T
{
}

public unsafe struct NativeRecord24Y
{
}

public unsafe struct NativeRecord24Z
{
}

public unsafe struct NativeRecord8A
{
}

public unsafe struct NativeRecord8B
{
}

public unsafe struct NativeRecord8C
{
}

public unsafe struct NativeRecord8D
{
}

public unsafe struct NativeRecord8E
{
}

public unsafe struct NativeRecord8F
{
}

public unsafe struct OwnedPointer
{
}

namespace ATL
{
	public unsafe struct CAtlReleaseManagedClassFactories
	{
	}

	public unsafe struct ha
	{
	}

	public unsafe struct IAtlStringMgr
	{
	}

}

namespace PlacementTagA
{
	public unsafe struct __clr_placement_new_t
	{
	}

}

namespace PlacementTagB
{
	public unsafe struct __clr_placement_new_t
	{
	}

}

namespace k
{
	public unsafe struct __clr_placement_new_t
	{
	}

}

namespace j
{
	public unsafe struct __clr_placement_new_t
	{
	}

}

