/*
 * Abstract base with one abstract method, a no-op virtual Value property returning 0, and a
 * logging virtual method.
 */
using UnityEngine;

public abstract class TestClassBase
{
   public abstract void TestAbstract(int gg);
    public virtual int Value { get { return 0; } set { } }
     public virtual void TestVirtual(string str)
    {
        Debug.Log("!! TestClassBase.TestVirtual, str = " + str);
    }
}
