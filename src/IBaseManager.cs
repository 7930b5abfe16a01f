/*
 * Managers expose an IEnumerator Init, which callers step through, and a Clear method that takes
 * no arguments.
 */
using UnityEngine;
using System.Collections;

public interface IBaseManager
{
    IEnumerator Init();

    void Clear();
}
