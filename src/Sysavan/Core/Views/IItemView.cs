/*
 * Lets ListView attach a click callback to each item view it renders.
 */
using System;

namespace Sysavan.Core.Views
{
    public interface IItemView
    {
        void RegisterOnClick(Action onClick);
    }
}
