/*
 * Declares an empty class with no members, so it holds no behavior.
 */
using FenveLor.HelperClasses;
using FenveLor.Models;

namespace LINKo7.HelperClasses
{
    class ObjectSerializer
    {
    }
}
