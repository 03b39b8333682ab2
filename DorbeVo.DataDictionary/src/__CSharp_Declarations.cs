/*
 * Declares three delegates: a no-argument action, a stop test taking an object, and an
 * object-array callback.
 */
using System;

namespace DorbeVo.DataDictionary
{
    public delegate void ExecutingCode();
    public delegate bool Stopper(Object stoppingInfo);
    internal delegate void MyDelegate(Object[] parameters);
}
