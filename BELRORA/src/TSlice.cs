/*
 * Holds a slice's index bounds and the devices whose sampled values fill it, and writes them as a
 * binary file in which every record is preceded and followed by its byte length. The header holds
 * three 30-character text records and a 24-byte record of six integers. Then, for each whole
 * second from 0 to t_end, a time record is followed by a data record. SaveToFile writes one
 * sequence of frames from elements, while SaveToFile2 writes one sequence per room from elements2.
 * Both stop early when the shared cancel flag is set.
 */
namespace BELRORA
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Windows;

  /// <summary>
  /// Класс для описания слайса
  /// </summary>
  public class TSlice : IPrintOut
  {
    /// <summary>
    /// Слайс FDS
    /// </summary>
    public TFDSSLCF slcf;

    /// <summary>
    /// Координаты слайса:
    /// </summary>
    public int I1, I2, J1, J2, K1, K2;

    /// <summary>
    /// Номер блока
    /// </summary>
    public int MeshIndex;

    /// <summary>
    /// Номер слайса
    /// </summary>
    public int SliceIndex;

    /// <summary>
    /// Датчики
    /// </summary>
    public List<TFDSDevc> elements = new List<TFDSDevc> { };

    /// <summary>
    /// SaveToFile2 writes the rooms one after another in dictionary enumeration order, each room
    /// with its own complete run of frames.
    /// </summary>
    public Dictionary<TFDSRoom, List<TFDSDevc>> elements2 = new Dictionary<TFDSRoom, List<TFDSDevc>>();

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public TSlice()
    {
      slcf = null;
    }

    public override string ToString()
    {
      if (slcf != null)
      {
        // XYZ is shown with at most two decimals, so 1.5 gives "1.5" and 2.0 gives "2".
        return slcf.PB.ToString() + " " + slcf.XYZ.ToString("0.##");
      }
      return base.ToString();
    }

    /// <summary>
    /// Печать параметров класса
    /// </summary>
    public void PrintOut()
    {
      CCommonFunctions.Log().Add("SLICE IJK=");

      CCommonFunctions.Log().Add($"|{I1};{I2}|");
      CCommonFunctions.Log().Add($"|{J1};{J2}|");
      CCommonFunctions.Log().Add($"|{K1};{K2}|");

      CCommonFunctions.Log().Add(Environment.NewLine);
      CCommonFunctions.Log().Add("    ");
      // Unlike ToString, this requires slcf to be set.
      slcf.PrintOut();
    }

    /// <summary>
    /// Сохранить срез в бинарный файл
    /// </summary>
    /// <param name="fname"> Имя выходного файла </param>
    public void SaveToFile(string fname, float t_end, Helpers.CProgressCalculation progress)
    {
      // FileMode.Create overwrites an existing file, and FileShare.Read lets other processes read
      // it while it is being written.
      using (BinaryWriter bw = new BinaryWriter(File.Open( fname, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.Default))
      {
        WriteSliceParam(bw, slcf.LONG_NAME, 30);
        WriteSliceParam(bw, slcf.SHORT_NAME, 30);
        WriteSliceParam(bw, slcf.units, 30);

        // 24 is the byte length of the six 4-byte integers that follow, framed on both sides.
        WriteIntBytes(bw, 6 * 4); // 24

        WriteIntBytes(bw, I1);
        WriteIntBytes(bw, I2);
        WriteIntBytes(bw, J1);
        WriteIntBytes(bw, J2);
        WriteIntBytes(bw, K1);
        WriteIntBytes(bw, K2);



        WriteIntBytes(bw, 6 * 4);


        // Null entries are still written using the fill value, so the data record holds 4 bytes
        // per list entry; 5 devices give 20.
        Int32 s4b = elements.Count * 4;
        int prevt = 0;

        int prc = 10;

        // The float t_end is divided by 10, so t_end 100 means one progress step every 10 seconds.
        double computestep = t_end / prc;


        using (var mypr = progress.CreateSubProgressCalculation(prc))
        {
          // The set scans each device once for the minimum, even when it is listed several times.
          HashSet<TFDSDevc> hs = new HashSet<TFDSDevc>();

          foreach (var el in elements)
          {
            if (el != null)
            {
              hs.Add(el);
            }

          }

          // v becomes the smallest value of any device and fills in for null devices and for
          // seconds past a device's data; it stays float.MaxValue if there are no values.
          float v = float.MaxValue;

          foreach (var el in hs)
          {
            foreach (var vv in el.values)
            {
              if (v > vv)
              {
                v = vv;
              }
            }
          }

          // The value index is taken as whole seconds. With t_end 10.5 the frames are t = 0..10,
          // 11 in all.
          for (int t = 0; t <= t_end; t++)
          {
            // A cancel returns here, and the using blocks still close the writer, leaving a partly
            // written file.
            if (Helpers.CProgressCalculation.CancelCalculation) { return; }
            float t2 = t;



            // A time record is a 4-byte marker, the float time and the same marker again.
            WriteIntBytes(bw, 4);
            WriteFloatBytes(bw, t2);
            WriteIntBytes(bw, 4);
            WriteIntBytes(bw, s4b);

            foreach (TFDSDevc dev in elements)
            {
              float v2 = (dev != null) ? ((dev.values.Count > t) ? dev.values[t] : v) : v;
              WriteFloatBytes(bw, v2);
            }

            WriteIntBytes(bw, s4b);

            // With computestep 10, steps fire at t = 10, 20, … 100, which gives the 10 steps the
            // sub-progress was created with.
            if (t >= prevt + computestep)
            {
              mypr.Step();
              prevt = t;
            }
          }
        }
      }
    }

    /// <summary>
    /// Сохранить срез в бинарный файл
    /// </summary>
    /// <param name="fname"> Имя выходного файла </param>
    public void SaveToFile2(string fname, float t_end, Helpers.CProgressCalculation progress)
    {
      using (BinaryWriter bw = new BinaryWriter(File.Open(fname, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.Default))
      {
        WriteSliceParam(bw, slcf.LONG_NAME, 30);
        WriteSliceParam(bw, slcf.SHORT_NAME, 30);
        WriteSliceParam(bw, slcf.units, 30);

        WriteIntBytes(bw, 6 * 4); // 24

        WriteIntBytes(bw, I1);
        WriteIntBytes(bw, I2);
        WriteIntBytes(bw, J1);
        WriteIntBytes(bw, J2);
        WriteIntBytes(bw, K1);
        WriteIntBytes(bw, K2);

        WriteIntBytes(bw, 6 * 4);

        foreach (KeyValuePair<TFDSRoom, List<TFDSDevc>> el1 in elements2)
        {
          var elements = el1.Value;
          // s4b is 4 bytes per non-null device. Null entries are skipped in the data as well.
          var s4b = elements.Count(x => x != null) * 4;

          int prevt = 0;

          int prc = 10;

          double computestep = t_end / prc;


          // Each room gets its own sub-progress of 10 steps.
          using (var mypr = progress.CreateSubProgressCalculation(prc))
          {
            for (int t = 0; t <= t_end; t++)
            {
              if (Helpers.CProgressCalculation.CancelCalculation) { return; }
              float t2 = t;

              WriteIntBytes(bw, 4);
              WriteFloatBytes(bw, t2);
              WriteIntBytes(bw, 4);
              WriteIntBytes(bw, s4b);

              foreach (TFDSDevc dev in elements)
              {
                if (dev != null)
                {
                  // Missing seconds are written as NaN here, not as the minimum value used in
                  // SaveToFile.
                  float v2 = dev.values.Count > t ? dev.values[t] : float.NaN;

                  WriteFloatBytes(bw, v2);
                }
              }

              WriteIntBytes(bw, s4b);

              if (t >= prevt + computestep)
              {
                mypr.Step();
                prevt = t;
              }
            }
          }
        }
      }
    }



   

    /// <summary>
    /// The text is padded to width characters and written through the writer's encoding, between
    /// two length markers.
    /// </summary>
    private void WriteSliceParam(BinaryWriter fs, string name, int width)
    {
      WriteIntBytes(fs, width);
      fs.Write(name.PadRight(width).ToArray());
      WriteIntBytes(fs, width);
    }

    private void WriteIntBytes(BinaryWriter fs, Int32 val)
    {
      // BitConverter uses the machine's byte order.
      fs.Write(BitConverter.GetBytes(val));
    }

    private void WriteFloatBytes(BinaryWriter fs, float val)
    {
      fs.Write(BitConverter.GetBytes(val));
    }
  }
}
