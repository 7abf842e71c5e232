/*
 * Exercises the mixed-mode layer from managed tests: units stored through the wrapper are read
 * back and drive Module1's scale, and the angle, arc-bulge and frame-member vector helpers are
 * checked against traced values.
 */
using System;
using GARBELIA.MixedMode;
using Xunit;

namespace GARBELIA.Tests
{
    public unsafe class NativeLayerTests
    {
        [Fact]
        public void UnitsSetThroughTheWrapperAreReadBack()
        {
            var wrapper = new LRCInterfaceWrapper();
            wrapper.LockDocument();
            // Set between lock and unlock; the second argument comes back from GetUnitsRevit and
            // the first from GetUnits1.
            wrapper.SetUnits(3, 1);
            wrapper.UnlockDocument();

            Assert.Equal(1, wrapper.GetUnitsRevit());
            Assert.Equal(3, wrapper.GetUnits1());
        }

        [Fact]
        public void UnitScaleFollowsTheStoredUnits()
        {
            new LRCInterfaceWrapper().SetUnits(2, 0);

            Assert.Equal(25.4, Module1.GetUnitScale());
        }

        [Fact]
        public void AngleDifferenceIsBroughtBackWithinHalfATurn()
        {
            double a = 170.0 * Math.PI / 180.0, b = -170.0 * Math.PI / 180.0;

            double diff = Module1.NormalizeAngleDifference(Math.Cos(a), Math.Sin(a), Math.Cos(b), Math.Sin(b));

            // 170 and -170 degrees lie 340 degrees apart, so the result within half a turn is 20
            // degrees.
            Assert.Equal(20.0 * Math.PI / 180.0, diff, 9);
        }

        [Fact]
        public void ArcBulgeUsesTheSweepAcrossZero()
        {
            // Start 270 degrees, end 90 degrees: the sweep is a half turn, so the bulge is tan(pi/4).
            var arc = new AcDbArc { startAngle = 1.5 * Math.PI, endAngle = 0.5 * Math.PI };

            double bulge = Module1.ComputeArcBulge(null, (AcDbCurve*)&arc, true);

            Assert.Equal(-1.0, bulge, 9);
        }

        [Fact]
        public void FrameMemberVectorGrowsAndKeepsItsMembers()
        {
            // Three null pointers form an empty vector, and the first two bound the bytes in use.
            void** vector = stackalloc void*[3] { null, null, null };
            var members = (std.KernelBlock*)vector;
            byte* member = stackalloc byte[80];
            for (int i = 0; i < 4; i++)
            {
                ((AcGeVector3d*)member)->x = i;
                Module1.PushFrameMember(members, (LRC2DFrameMember*)member);
            }

            Assert.Equal(3.0, ((AcGeVector3d*)Module1.FrameMemberAt(members, 3))->x);
            // Four pushes of 80-byte members leave 320 bytes between the first two pointers.
            Assert.Equal(4 * 80L, (byte*)vector[1] - (byte*)vector[0]);
            // 230584300921369396 members of 80 bytes overflow the ulong range by 65 bytes, so the
            // reserve must throw.
            Assert.Throws<InvalidOperationException>(() => Module1.ReserveFrameMembers(members, 230584300921369396UL));
        }
    }
}
