/*
 * Describes a bubble option with a display label, a Guid and a BubbleType that starts as End.
 * ToString returns ShowBubbleMode, so list controls show that label, which is null until assigned.
 */
using FenveLor.HelperClasses;
using System;

namespace FenveLor.Models
{
    public class DimBubble
    {
        public string ShowBubbleMode { get; set; }
        public Guid Bubble_GUID { get; set; }
        public BubbleType BubbleType { get; set; }
        public DimBubble()
        {
            BubbleType = BubbleType.End;
        }
        public override string ToString()
        {
            return ShowBubbleMode;
        }
    }
}
