/*
 * Folds the results of each handler in a multicast Func into one value. Handlers are called in
 * invocation-list order, and each result is combined with the running one through the given
 * reducer. There is one overload per arity from zero to eight arguments, each handing the same
 * arguments to every handler. The four static reducers supply OR, AND, maximum and minimum for
 * that reducer parameter.
 */
using System;
using System.Linq;

public static class InvokeFuncExtensions
{
    /// <summary>
    /// Every handler has already run before these combine. OR over false, true, false folds to
    /// true; AND folds to false.
    /// </summary>
    public static bool BoolReduceOR(bool a, bool b) => (a | b);
    public static bool BoolReduceAND(bool a, bool b) => (a & b);
    /// <summary>
    /// Integer reducers for int results; max over 2, 5, 3 is 5 and min is 2.
    /// </summary>
    public static int BoolReduceMax(int a, int b) => Math.Max(a, b);
    public static int BoolReduceMin(int a, int b) => Math.Min(a, b);

    /// <summary>
    /// A non-null delegate has at least one handler, so funcs[0] exists. Callers guard with ?.
    /// because GetInvocationList on a null receiver throws NullReferenceException. There is no
    /// early exit once the result is decided.
    /// </summary>
    public static R InvokeAllReduce<R>(this Func<R> func, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        // The first result seeds the fold, so the reducer needs no identity value.
        R ret = ((Func<R>)funcs[0]).Invoke();
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<R>)funcs[i]).Invoke());
        }
        return ret;
    }

    /// <summary>
    /// Same fold, with one argument handed unchanged to each handler.
    /// </summary>
    public static R InvokeAllReduce<T0, R>(this Func<T0, R> func, T0 p0, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, R>)funcs[0]).Invoke(p0);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, R>)funcs[i]).Invoke(p0));
        }
        return ret;
    }

    /// <summary>
    /// Two-argument form, used by GameSlotInventory with the item and the slot.
    /// </summary>
    public static R InvokeAllReduce<T0, T1, R>(this Func<T0, T1, R> func, T0 p0, T1 p1, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, R>)funcs[0]).Invoke(p0, p1);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, R>)funcs[i]).Invoke(p0, p1));
        }
        return ret;
    }

    public static R InvokeAllReduce<T0, T1, T2, R>(this Func<T0, T1, T2, R> func, T0 p0, T1 p1, T2 p2, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, T2, R>)funcs[0]).Invoke(p0, p1, p2);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, T2, R>)funcs[i]).Invoke(p0, p1, p2));
        }
        return ret;
    }

    public static R InvokeAllReduce<T0, T1, T2, T3, R>(this Func<T0, T1, T2, T3, R> func, T0 p0, T1 p1, T2 p2, T3 p3, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, T2, T3, R>)funcs[0]).Invoke(p0, p1, p2, p3);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, T2, T3, R>)funcs[i]).Invoke(p0, p1, p2, p3));
        }
        return ret;
    }

    public static R InvokeAllReduce<T0, T1, T2, T3, T4, R>(this Func<T0, T1, T2, T3, T4, R> func, T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, T2, T3, T4, R>)funcs[0]).Invoke(p0, p1, p2, p3, p4);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, T2, T3, T4, R>)funcs[i]).Invoke(p0, p1, p2, p3, p4));
        }
        return ret;
    }

    public static R InvokeAllReduce<T0, T1, T2, T3, T4, T5, R>(this Func<T0, T1, T2, T3, T4, T5, R> func, T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, T2, T3, T4, T5, R>)funcs[0]).Invoke(p0, p1, p2, p3, p4, p5);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, T2, T3, T4, T5, R>)funcs[i]).Invoke(p0, p1, p2, p3, p4, p5));
        }
        return ret;
    }

    public static R InvokeAllReduce<T0, T1, T2, T3, T4, T5, T6, R>(this Func<T0, T1, T2, T3, T4, T5, T6, R> func, T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, T2, T3, T4, T5, T6, R>)funcs[0]).Invoke(p0, p1, p2, p3, p4, p5, p6);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, T2, T3, T4, T5, T6, R>)funcs[i]).Invoke(p0, p1, p2, p3, p4, p5, p6));
        }
        return ret;
    }

    /// <summary>
    /// Largest arity; each handler receives all eight arguments unchanged.
    /// </summary>
    public static R InvokeAllReduce<T0, T1, T2, T3, T4, T5, T6, T7, R>(this Func<T0, T1, T2, T3, T4, T5, T6, T7, R> func, T0 p0, T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7, Func<R, R, R> reduce)
    {
        var funcs = func.GetInvocationList();
        R ret = ((Func<T0, T1, T2, T3, T4, T5, T6, T7, R>)funcs[0]).Invoke(p0, p1, p2, p3, p4, p5, p6, p7);
        for (int i = 1; i < funcs.Length; i++)
        {
            ret = reduce(ret, ((Func<T0, T1, T2, T3, T4, T5, T6, T7, R>)funcs[i]).Invoke(p0, p1, p2, p3, p4, p5, p6, p7));
        }
        return ret;
    }
}
