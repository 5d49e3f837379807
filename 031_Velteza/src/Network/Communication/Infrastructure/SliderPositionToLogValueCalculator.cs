using System;

namespace Velteza.Network.Communication.Infrastructure
{
    /// <summary>
    /// Maps a linear slider position onto a value on a logarithmic scale and back, so that each
    /// slider step changes the value by the same factor.
    /// </summary>
    public class SliderPositionToLogValueCalculator
    {
        private readonly int sliderMax;
        private readonly int sliderMin;
        private readonly double logMax;
        private readonly double logMin;

        public SliderPositionToLogValueCalculator(int sliderMax, int sliderMin, int valueMax, int valueMin)
        {
            this.sliderMax = sliderMax;
            this.sliderMin = sliderMin;
            logMax = Math.Log(valueMax);
            logMin = Math.Log(valueMin);
        }

        public int CalculateValue(double sliderPosition)
        {
            var position = Math.Min(sliderMax, Math.Max(sliderMin, sliderPosition));
            return (int)Math.Round(Math.Exp(logMin + Scale * (position - sliderMin)));
        }

        public double CalculateSliderPosition(int value)
        {
            var position = sliderMin + (Math.Log(Math.Max(1, value)) - logMin) / Scale;
            return Math.Min(sliderMax, Math.Max(sliderMin, position));
        }

        private double Scale => (logMax - logMin) / (sliderMax - sliderMin);
    }
}
