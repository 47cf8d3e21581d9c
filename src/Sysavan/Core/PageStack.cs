/*
 * Shared by a root Page and its children; depth equals Count.
 */
using System.Collections.Generic;

namespace Sysavan.Core
{
    public class PageStack : Stack<IPage>
    {
        public int depth => Count;
    }
}
