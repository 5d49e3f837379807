namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    /// <summary>
    /// A pair of digital bits shown side by side.
    /// </summary>
    public class DigitalDataContainer
    {
        public DigitalDataContainer()
        {
        }

        public DigitalDataContainer(int index)
        {
            DataIndex = index;
        }

        public DigitalDataContainer(DigitalDataViewModel leftBit, DigitalDataViewModel rightBit)
        {
            LeftBit = leftBit;
            RightBit = rightBit;
        }

        public DigitalDataContainer(int index, DigitalDataViewModel leftBit, DigitalDataViewModel rightBit)
            : this(leftBit, rightBit)
        {
            DataIndex = index;
        }

        public int DataIndex { get; set; }

        /// <summary>
        /// True while the pair has no bit at all.
        /// </summary>
        public bool IsEmpty => LeftBit == null && RightBit == null;

        /// <summary>
        /// True once both sides hold a bit.
        /// </summary>
        public bool IsFull => LeftBit != null && RightBit != null;

        public DigitalDataViewModel LeftBit { get; set; }

        public DigitalDataViewModel RightBit { get; set; }

        /// <summary>
        /// Fills the left side first, then the right one; a third bit is ignored.
        /// </summary>
        public void AddData(DigitalDataViewModel data, bool isLeft = false)
        {
            if (isLeft || LeftBit == null)
            {
                LeftBit = data;
            }
            else if (RightBit == null)
            {
                RightBit = data;
            }
        }
    }
}
