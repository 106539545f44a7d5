/*
 * Checks the default line palette: its first colour, that no two colours repeat, that white and
 * yellow are absent, and that repeated calls give equal lists.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Chart;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The chart pane's series palette (drawing itself needs WPF).
    /// </summary>
    public class ChartTests
    {
        [Fact]
        public void SeriesPaletteIsDistinctAndWrapsAround()
        {
            List<Color> colors = CChart.getDefaultLineColors();
            Assert.Equal(Color.FromArgb(51, 0, 153).ToArgb(), colors[0].ToArgb());
            Assert.Equal(colors.Count, colors.Select(c => c.ToArgb()).Distinct().Count());
            Assert.DoesNotContain(colors, c => c.ToArgb() == Color.FromArgb(255, 255, 255).ToArgb() || c.ToArgb() == Color.FromArgb(255, 255, 0).ToArgb());
            Assert.Equal(colors, CChart.getDefaultLineColors());
            // An index equal to the palette size wraps back to its first colour: with n colours,
            // index n gives colour 0.
            Assert.Equal(colors[0], CChart.getContrastColor(colors.Count));
        }
    }
}
