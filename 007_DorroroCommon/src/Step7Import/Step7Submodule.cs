/*
 * Submodule by subslot and ident number; Id starts null, numbers zero.
 */
namespace Dorroro.Common.Step7Import
{
    public class Step7Submodule
    {
        public string Id { get; set; }

        public ushort Subslot { get; set; }

        public uint SubmoduleIdentNumber { get; set; }
    }
}
