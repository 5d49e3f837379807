using System;

namespace Velteza.UI.Common.Controls.Slider
{
    /// <summary>
    /// Maps a linear slider position onto a value on a logarithmic scale and back: the slider's
    /// minimum gives the minimum value, its maximum the maximum value, and equal slider steps
    /// multiply the value by equal factors.
    /// </summary>
    public class SliderPositionToLogValueCalculator
    {
        private readonly double sliderMin;
        private readonly double sliderMax;
        private readonly double logMin;
        private readonly double scale;

        public SliderPositionToLogValueCalculator(int sliderMax, int sliderMin, int valueMax, int valueMin)
        {
            if (sliderMax <= sliderMin)
                throw new ArgumentException("The slider maximum must be above its minimum.", nameof(sliderMax));
            if (valueMin <= 0 || valueMax <= valueMin)
                throw new ArgumentException("The values must be positive, the maximum above the minimum.", nameof(valueMax));

            this.sliderMin = sliderMin;
            this.sliderMax = sliderMax;
            logMin = Math.Log(valueMin);
            scale = (Math.Log(valueMax) - logMin) / (sliderMax - sliderMin);
        }

        /// <summary>
        /// The value at slider <paramref name="position"/>; positions outside the slider are taken at its ends.
        /// </summary>
        public int CalculateValue(double position)
        {
            var clamped = Math.Max(sliderMin, Math.Min(sliderMax, position));
            return (int)Math.Round(Math.Exp(logMin + scale * (clamped - sliderMin)));
        }

        /// <summary>
        /// The slider position of <paramref name="value"/>, kept within the slider.
        /// </summary>
        public double CalculateSliderPosition(int value)
        {
            if (value <= 0)
                return sliderMin;

            var position = sliderMin + (Math.Log(value) - logMin) / scale;
            return Math.Max(sliderMin, Math.Min(sliderMax, position));
        }
    }
}
