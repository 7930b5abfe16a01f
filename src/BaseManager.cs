/*
 * Abstract contract of coroutine setup plus listener and data clearing that managers extend.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class BaseManager
{
    public abstract IEnumerator Init();
	public abstract void Clear();
    public abstract void ClearData();

	public virtual void BaseInit() { }
}
