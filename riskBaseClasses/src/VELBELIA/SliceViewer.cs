using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using telrara.Buses;

namespace rsk.VELBELIA
{
    /// <summary>
    /// The values of a slice's cells over time; a frame's cell index is column + row * width.
    /// </summary>
    public interface ISliceElementsValues
    {
        /// <summary>
        /// Times are seconds; the text shows them with an "s" suffix.
        /// </summary>
        float[] GetTimes();
        float[] GetValues(float time);
    }
}

namespace rsk.VELBELIA.EffectiveDiameterFinder
{
    /// <summary>
    /// Steps through the frames of a slice of width x height cells of the given size.
    /// </summary>
    public class CSlicePlayer
    {
        private ISliceElementsValues _elementsValues;

        public CSlicePlayer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public double CellWidthM { get; set; }
        public double CellHeightM { get; set; }
        /// <summary>
        /// The index of the frame shown.
        /// </summary>
        public int Position { get; set; }

        public void SetElementsValues(ISliceElementsValues elementsValues)
        {
            _elementsValues = elementsValues;
        }

        public float[] Times
        {
            get { return _elementsValues == null ? new float[0] : _elementsValues.GetTimes(); }
        }

        public float[] CurrentValues
        {
            get
            {
                float[] times = Times;
                // Position is clamped into 0..times.Length - 1, so with 10 times a Position of 12
                // shows frame 9 and -1 shows frame 0.
                return times.Length == 0 ? new float[0] : _elementsValues.GetValues(times[Math.Max(0, Math.Min(Position, times.Length - 1))]);
            }
        }
    }

    /// <summary>
    /// Shows a slice frame by frame: each cell coloured from blue (lowest) to red (highest value
    /// of the frame), a circle of R cells around the hottest cell, and a slider over the frames.
    /// </summary>
    public class EffectiveDiameterSliceViewDialog : Window
    {
        private readonly CSlicePlayer _player;
        private readonly int _r;
        private readonly Image _image = new Image() { Stretch = Stretch.Uniform };
        private readonly TextBlock _txtTime = new TextBlock() { Margin = new Thickness(5) };

        public EffectiveDiameterSliceViewDialog(CSlicePlayer player, int R)
        {
            _player = player;
            _r = R;
            Width = 700;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            // The slider snaps to whole frame indices, so the int cast in ValueChanged loses
            // nothing. With no times, the range is 0..0.
            Slider slider = new Slider() { Minimum = 0, Maximum = Math.Max(0, player.Times.Length - 1), Value = player.Position, IsSnapToTickEnabled = true, TickFrequency = 1, Margin = new Thickness(5) };
            slider.ValueChanged += (sender, e) =>
            {
                _player.Position = (int)slider.Value;
                showFrame();
            };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(slider, Dock.Bottom);
            DockPanel.SetDock(_txtTime, Dock.Bottom);
            panel.Children.Add(slider);
            panel.Children.Add(_txtTime);
            // The image is added last, so it fills the space left above the docked slider and
            // text.
            panel.Children.Add(_image);
            Content = panel;
            // ValueChanged fires only on a change, so the starting frame is drawn here.
            showFrame();
        }

        private void showFrame()
        {
            float[] values = _player.CurrentValues;
            int width = _player.Width, height = _player.Height;
            // A frame with fewer values than cells leaves the previous image and text as they
            // were. With no times, the frame is empty, so this covers that case too.
            if (values.Length < width * height)
                return;
            float min = float.MaxValue, max = float.MinValue;
            int hottest = 0;
            for (int i = 0; i < width * height; i++)
            {
                min = Math.Min(min, values[i]);
                // Strict > keeps the first cell of the highest value as the hottest when values
                // tie.
                if (values[i] > max)
                {
                    max = values[i];
                    hottest = i;
                }
            }
            byte[] pixels = new byte[width * height * 4];
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    // When every value is equal, share is 0 and all cells are blue; this also
                    // avoids a division by zero.
                    float share = max > min ? (values[column + row * width] - min) / (max - min) : 0;
                    // The bitmap's first pixel row is the top, so slice row 0 is drawn at the
                    // bottom. With height 4, slice row 0 lands in pixel row 3. Each pixel takes 4
                    // bytes.
                    int pixel = (column + (height - 1 - row) * width) * 4;
                    // A cell is on the circle when its distance from the hottest cell is within
                    // 0.5 of R. The hottest cell's column is hottest % width and its row is
                    // hottest / width, by the index rule column + row * width. With width 10,
                    // hottest 23 is column 3, row 2.
                    bool isCircle = Math.Abs(Math.Sqrt(Math.Pow(column - hottest % width, 2) + Math.Pow(row - hottest / width, 2)) - _r) < 0.5;
                    // Bgra32 byte order is blue, green, red, alpha: share 0 is pure blue and share
                    // 1 is pure red.
                    pixels[pixel] = isCircle ? (byte)255 : (byte)(255 * (1 - share));
                    pixels[pixel + 1] = isCircle ? (byte)255 : (byte)0;
                    pixels[pixel + 2] = isCircle ? (byte)255 : (byte)(255 * share);
                    pixels[pixel + 3] = 255;
                }
            }
            _image.Source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);
            float[] times = _player.Times;
            _txtTime.Text = string.Format("{0:0.##} s, {1:0.##} x {2:0.##} m, R = {3}", times[Math.Min(_player.Position, times.Length - 1)], width * _player.CellWidthM, height * _player.CellHeightM, _r);
        }
    }
}
