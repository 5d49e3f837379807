/*
 * Exposes a submodule and its channel view models as a plain list.
 */
using System.Collections.Generic;

using Dorroro.Domain;


namespace ModulesInterop
{
    public interface ISubmoduleViewModel
    {
        Submodule Submodule { get; }
        List<IChannelViewModel> GetChannelData();
    }
}
