/*
 * Declares a driver registry struct whose only field is one signed byte.
 */
namespace Clarion
{
    public struct DRVREG
    {             /* driver registry */
      public sbyte raw_name;
    }
}
