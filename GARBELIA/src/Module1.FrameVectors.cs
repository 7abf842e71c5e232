// The plug-in's frame member (80 B) and frame node (64 B) vectors: first/last/end pointers at offsets 0/8/16, grown 1.5x like the GetGrowthCapacity rule.
using System;

internal unsafe partial class Module1
{
	/// <summary>
	/// Appends a copy of the element at the end, growing the storage by half its capacity (or to
	/// the needed size) when full.
	/// </summary>
	private static void EmplaceElement(void** vector, void* value, ulong stride, ulong maxCount)
	{
		byte* first = (byte*)vector[0];
		byte* last = (byte*)vector[1];
		byte* end = (byte*)vector[2];
		if (last == end)
		{
			ulong size = (ulong)(last - first) / stride;
			ulong capacity = (ulong)(end - first) / stride;
			if (size == maxCount)
			{
				throw new InvalidOperationException("vector too long");
			}
			ulong newCapacity = capacity > maxCount - capacity / 2 ? maxCount : capacity + capacity / 2;
			if (newCapacity < size + 1)
			{
				newCapacity = size + 1;
			}
			ReallocateElements(vector, newCapacity, stride);
			last = (byte*)vector[1];
		}
		memcpy(last, value, stride);
		vector[1] = last + stride;
	}

	private static void ReallocateElements(void** vector, ulong newCapacity, ulong stride)
	{
		byte* first = (byte*)vector[0];
		ulong bytes = (ulong)((byte*)vector[1] - first);
		byte* block = (byte*)@new(newCapacity * stride);
		if (first != null)
		{
			memmove(block, first, bytes);
			delete(first, (ulong)((byte*)vector[2] - first));
		}
		vector[0] = block;
		vector[1] = block + bytes;
		vector[2] = block + newCapacity * stride;
	}

	internal static void EmplaceFrameMember(std.KernelBlock* members, LRC2DFrameMember* _Val)
	{
		EmplaceElement((void**)members, _Val, 80UL, 230584300921369395UL);
	}

	internal static void EmplaceFrameNode(std.KeyEntryBlock* nodes, LRC2DFrameNode* _Val)
	{
		EmplaceElement((void**)nodes, _Val, 64UL, 288230376151711743UL);
	}

	/// <summary>
	/// Reserve: storage grows to the new capacity; a smaller request keeps what is there.
	/// </summary>
	internal static void ReallocateFrameMembers(std.KernelBlock* members, ulong _Newcapacity)
	{
		void** vector = (void**)members;
		if (_Newcapacity > (ulong)((byte*)vector[2] - (byte*)vector[0]) / 80UL)
		{
			ReallocateElements(vector, _Newcapacity, 80UL);
		}
	}

	internal static void ReallocateFrameNodes(std.KeyEntryBlock* nodes, ulong _Newcapacity)
	{
		void** vector = (void**)nodes;
		if (_Newcapacity > (ulong)((byte*)vector[2] - (byte*)vector[0]) / 64UL)
		{
			ReallocateElements(vector, _Newcapacity, 64UL);
		}
	}
}
