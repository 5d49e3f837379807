/*
 * Bundles a target device with a frame callback; both are fixed at construction because the
 * setters are private.
 */
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class EpmParameters
  {
    public EpmParameters(IScannerDevice device, FrameCallback callback)
    {
      Device = device;
      Callback = callback;
    }

    public IScannerDevice Device { get; private set; }
    public FrameCallback Callback { get; private set; }
  }
}
