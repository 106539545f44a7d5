using System.Globalization;
using System.IO;
using System.Text;
using BELRORA;
using BELRORA.CFAST;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The FDS model reader of 005, behind the fire-load area taken at FDS import.
    /// </summary>
    public class BelroraTests
    {
        private const string Model =
            "&HEAD CHID='room' /\n" +
            "&TIME T_END=100. /\n" +
            "&MESH ID='M1', IJK=10,10,10, XB=0.0,4.0,0.0,4.0,0.0,3.0 /\n" +
            "&REAC ID='R', FUEL='PROPANE', FORMULA='C3H8', HEAT_OF_COMBUSTION=46000., CO_YIELD=0.0, SOOT_YIELD=0.0 /\n" +
            "&SURF ID='FIRE', HRRPUA=500.0, RAMP_Q='GROW' /\n" +
            "&RAMP ID='GROW', T=0.0, F=0.0 /\n" +
            "&RAMP ID='GROW', T=10.0, F=1.0 /\n" +
            "&VENT XB=1.0,3.0,1.0,2.0,0.0,0.0, SURF_ID='FIRE' /\n" +
            "&OBST XB=0.0,1.0,0.0,1.0,0.0,1.0, SURF_ID='FIRE' /\n" +
            "&TAIL /\n";

        public BelroraTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private static string Write(string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "FireRiskBelrora");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "room.fds");
            File.WriteAllText(file, text, new UTF8Encoding(false));
            return file;
        }

        [Fact]
        public void FdsImportTakesReactionAndFireLoadArea()
        {
            string file = Write(Model);
            FDS2CFAST converter = new FDS2CFAST();
            FDS2CFAST.FireRiskResultData result = new FDS2CFAST.FireRiskResultData();
            // As the import does it. The result is filled before the CFAST input is written, whose
            // method names WPF types (PresentationCore) that the test host lacks.
            FileNotFoundException e = Assert.Throws<FileNotFoundException>(() => converter.Convert(file, result, null, null));
            Assert.StartsWith("PresentationCore", e.FileName);
            Assert.Equal("R", result.REAC.ID.Trim('\''));
            // The vent (2 x 1) and the six faces of the 1 m cube.
            Assert.Equal(2 + 6, result.TotalFireLoadArea, 6);
        }

        [Fact]
        public void ModelRecordsAreLinkedAndRampInterpolates()
        {
            TFDSProject project = new TFDSProject();
            project.LoadFromFile(Write(Model));
            project.LinkRamps();
            project.LinkSurfs();
            Assert.Equal(100, project.T_END);
            TFDSReac reac = project.REAC;
            Assert.Equal(new double[] { 3, 8, 0, 0 }, new[] { reac.C, reac.H, reac.O, reac.N });
            // C3H8: Mw 44, CO2 yield 44 * 3 / 44.
            Assert.Equal(44, reac.Mw);
            Assert.Equal(3, reac.YCO2, 9);

            TFDSRamp ramp = project.ramps[0];
            Assert.Equal(new double[] { 0, 0.5, 1, 1 }, new[] { ramp.GetF(0), ramp.GetF(5), ramp.GetF(10), ramp.GetF(20) });

            TFire fire = new TFire(project.vents[0], reac);
            Assert.Equal(2, fire.getFireSquare(5));
            // Half power at 5 s: 2 m2 * 0.5 * 500 kW/m2 in W.
            Assert.Equal(500000, fire.getQ(5), 6);
        }
    }
}
