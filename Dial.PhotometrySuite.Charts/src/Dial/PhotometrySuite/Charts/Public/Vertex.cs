/*
 * Flag values naming the four corners of a grid square, each in its own four-bit group (1, 16,
 * 256, 4096), so every combination is a distinct sum; for example, AL with BR gives 4097.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.ErrorHandling;
using System;

namespace Dial.PhotometrySuite.Charts.Public
{
    [Flags]
    public enum Vertex
    {
        No = 0,        // position in file:     at x,y
        AL = 0b_1,      //    i,j            :     0,0
        AR = 0b_10000,     //   i+1,j            :     1,0
        BL = 0b_1_0000_0000,      //    i,j+1          :     0,1
        BR = 0b_1_0000_0000_0000  //   i+1,j+1          :     1,1
    }
}
