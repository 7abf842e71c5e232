// The plug-in's own inline memory helpers that the IL names without a body: checked copies (memcpy_s), block allocation, element copy/move, point transform.
using System;

internal unsafe partial class Module1
{
	/// <summary>
	/// memcpy_s: copies count bytes into a destination of destSize bytes. Nothing to copy is
	/// fine; a null pointer or a too-small destination is an invalid parameter.
	/// </summary>
	private static void CopyBytesChecked(void* destination, ulong destSize, void* source, ulong count)
	{
		if (count == 0)
		{
			return;
		}
		if (destination == null || source == null || destSize < count)
		{
			*_errno() = destSize < count ? 34 : 22;
			_invalid_parameter_noinfo();
		}
		memcpy(destination, source, count);
	}

	internal static void CopyMemory(void* destination, ulong destSize, void* source, ulong count)
	{
		CopyBytesChecked(destination, destSize, source, count);
	}

	internal static void CopyMemoryBlock(void* destination, ulong destSize, void* source, ulong count)
	{
		CopyBytesChecked(destination, destSize, source, count);
	}

	internal static void CopyElementsChecked(void* destination, ulong destSize, void* source, ulong count)
	{
		CopyBytesChecked(destination, destSize, source, count);
	}

	internal static void CopyVector2dsChecked(void* destination, ulong destSize, void* source, ulong count)
	{
		CopyBytesChecked(destination, destSize, source, count);
	}

	/// <summary>
	/// The large-block (4096 bytes and up) allocation path; blocks are freed with delete like the
	/// small ones.
	/// </summary>
	internal static void* AllocateAligned(ulong size)
	{
		return @new(size);
	}

	internal static void* AllocateLarge(ulong size)
	{
		return @new(size);
	}

	internal static void* Allocate(ulong size)
	{
		return size == 0 ? null : @new(size);
	}

	internal static void Deallocate(void* block, ulong size)
	{
		delete(block, size);
	}

	internal static void* AllocateRxObject(ulong size)
	{
		void* block = @new(size);
		memset(block, 0, size);
		return block;
	}

	internal static void AssignPoint3d(AcGePoint3d* target, AcGePoint3d* source)
	{
		*target = *source;
	}

	/// <summary>
	/// AcGePoint3d::transformBy: the point times the 4x4 matrix (row-major), with the
	/// projective divide.
	/// </summary>
	internal static void TransformPoint(AcGePoint3d* point, AcGeMatrix3d* xform)
	{
		double* m = xform->entry;
		double x = point->x, y = point->y, z = point->z;
		double w = m[12] * x + m[13] * y + m[14] * z + m[15];
		if (w == 0.0)
		{
			w = 1.0;
		}
		point->x = (m[0] * x + m[1] * y + m[2] * z + m[3]) / w;
		point->y = (m[4] * x + m[5] * y + m[6] * z + m[7]) / w;
		point->z = (m[8] * x + m[9] * y + m[10] * z + m[11]) / w;
	}

	internal static void* AddressOfMember(LRC2DFrameMember* member)
	{
		return member;
	}

	internal static void* AddressOfNode(LRC2DFrameNode* node)
	{
		return node;
	}

	internal static void* AddressOfPoint(Point3dArray* point)
	{
		return point;
	}

	/// <summary>
	/// Copy constructors of the frame member (80 bytes) and frame node (64 bytes): plain value
	/// copies.
	/// </summary>
	internal static void CopyConstructFrameMember(LRC2DFrameMember* target, LRC2DFrameMember* source)
	{
		memcpy(target, source, 80UL);
	}

	internal static void CopyConstructFrameNode(LRC2DFrameNode* target, LRC2DFrameNode* source)
	{
		memcpy(target, source, 64UL);
	}

	internal static void CopyFrameMember(LRC2DFrameMember* target, LRC2DFrameMember* source)
	{
		memcpy(target, source, 80UL);
	}

	internal static void CopyFrameNode(LRC2DFrameNode* target, LRC2DFrameNode* source)
	{
		memcpy(target, source, 64UL);
	}

	/// <summary>
	/// Moves [first, last) to dest and returns the end of the moved range.
	/// </summary>
	internal static LRC2DFrameMember* MoveMembersRange(LRC2DFrameMember* first, LRC2DFrameMember* last, LRC2DFrameMember* dest, std.MemberAllocator* allocator)
	{
		ulong bytes = (ulong)((byte*)last - (byte*)first);
		memmove(dest, first, bytes);
		return (LRC2DFrameMember*)((byte*)dest + bytes);
	}

	internal static LRC2DFrameNode* MoveNodesRange(LRC2DFrameNode* first, LRC2DFrameNode* last, LRC2DFrameNode* dest, std.NodeAllocator* allocator)
	{
		ulong bytes = (ulong)((byte*)last - (byte*)first);
		memmove(dest, first, bytes);
		return (LRC2DFrameNode*)((byte*)dest + bytes);
	}

	/// <summary>
	/// Capacity and cap of the vector of 24-byte point arrays (first/last/end at 0/8/16).
	/// </summary>
	internal static ulong GetCapacity(std.AllocatorHolder* vector)
	{
		void** v = (void**)vector;
		return (ulong)((byte*)v[2] - (byte*)v[0]) / 24UL;
	}

	internal static ulong GetMaxSize(std.AllocatorHolder* vector)
	{
		return 768614336404564650UL;
	}
}
