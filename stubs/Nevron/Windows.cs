// Stand-in for the Nevron chart library (commercial, not served): the interactivity layer (a
// controller with its tools, mouse commands and services). Input is accepted and ignored.
using System;
using System.Collections.Generic;
using Nevron.Chart;
using Nevron.Dom;

namespace Nevron.Chart.Windows
{
    public enum MouseAction { Down }

    public class NMouseCommand
    {
        public NMouseCommand(MouseAction action, System.Windows.Input.MouseButton button, int clicks) { Action = action; Button = button; Clicks = clicks; }
        public MouseAction Action { get; private set; }
        public System.Windows.Input.MouseButton Button { get; private set; }
        public int Clicks { get; private set; }
    }

    public class NTool { }
    public class NTooltipTool : NTool { }
    public class NPanelSelectorTool : NTool { }
    public class NAxisScrollTool : NTool { }

    public class NDataZoomTool : NTool
    {
        public bool AlwaysZoomIn { get; set; }
        public NMouseCommand BeginDragMouseCommand { get; set; }
    }

    public class NToolCollection
    {
        public List<NTool> m_Impl = new List<NTool>();
        public int Count { get { return m_Impl.Count; } }
        public void Add(NTool tool) { m_Impl.Add(tool); }
        public void CopyTo(NTool[] array, int index) { m_Impl.CopyTo(array, index); }
    }

    public class NMouseService : NService { }
    public class NTimerService : NService { }
    public class NHitTestCacheService : NService { }
    public class NPrintManager { }

    public class NController : NNode
    {
        public NToolCollection Tools { get; set; } = new NToolCollection();
        public void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) { }
        public void OnMouseLeave(object sender, System.Windows.Forms.MouseEventArgs e) { }
        public void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) { }
        public void OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e) { }
        public void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) { }
        public void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) { }
        public void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) { }
        public void OnKeyUp(object sender, System.Windows.Forms.KeyEventArgs e) { }
        public void DrawTemporary(NChartRenderingContext context) { }
        public void lIIll1lIII(NChartRenderingContext context) { }
    }
}

namespace Nevron.GraphicsGL
{
    public class GLGraphicsGLLoadAssemblyType { }
}
