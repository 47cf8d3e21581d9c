/*
 * Echo reports through a bool callback whether a reply came.
 */
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface IPingService
    {
        IEnumerator Echo(Action<bool> echoReplied);
    }
}
