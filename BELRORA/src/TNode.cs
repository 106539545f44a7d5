namespace BELRORA
{
  /// <param name="x"> Координата по оси X </param>
  /// <param name="y"> Координата по оси y </param>
  /// <param name="nLinked1> Ссылка на следующий элемент, связанный с данным </param>
  /// <param name="nLinked2"> Ссылка на следующий элемент, связанный с данным </param>
  /// <param name="Dist"> Дистанция (номер итерации)/param>
  /// <param name="VisitedFrom"> Ссылка на элемент, из которого обратились к данному элементу </param>
  public class TNode
  {
    /// <summary>
    /// Координата по оси X
    /// </summary>
    public int x;

    /// <summary>
    /// Координата по оси Y
    /// </summary>
    public int y;

    /// <summary>
    /// Ссылка на следующий элемент, связанный с данным
    /// </summary>
    public TNode nLinked1;

    /// <summary>
    /// Ссылка на следующий элемент, связанный с данным
    /// </summary>
    public TNode nLinked2;

    /// <summary>
    /// Дистанция (номер итерации)
    /// </summary>
    public int Dist;

    /// <summary>
    /// Ссылка на элемент, из которого обратились к данному элементу
    /// </summary>
    public TNode VisitedFrom;

    /// <summary>
    /// Set by TNet.GetMinPath. A node already on a traced contour is not used again as a starting
    /// point.
    /// </summary>
    public bool inContour;

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="_x"> Координата по оси Х </param>
    /// <param name="_y"> Координата по оси Y </param>
    public TNode( int _x, int _y )
    {
      // Dist and VisitedFrom are not set here. GetMinPath resets them before every search.
      x = _x;
      y = _y;
      nLinked1 = nLinked2 = null;
    }

    /// <summary>
    /// Распространение волны для поиска компоненты связности из вершин графа
    /// </summary>
    /// <param name=""> TargetNode </param>
    public void ProcessNodes( TNode TargetNode )
    {
       // This is a depth-first relaxation driven by an explicit stack, so the stack grows with path length.
       // nLinked1 must be set, because it is dereferenced without a check.
      var frames = new System.Collections.Generic.Stack<TNode>();
      var onSecond = new System.Collections.Generic.Stack<bool>();
      frames.Push( this );
      onSecond.Push( false );
      while( frames.Count > 0 )
      {
        TNode cur = frames.Pop();
        TNode n;
        if( !onSecond.Pop() )
        {
          n = cur.nLinked1;
          // A node is entered again only when it is unvisited or this path is shorter. A later,
          // shorter arrival can therefore still overwrite TargetNode.VisitedFrom.
          if( ( n.VisitedFrom == null ) || ( cur.Dist + 1 < n.Dist ) )
          {
            n.Dist = cur.Dist + 1;
            n.VisitedFrom = cur;
            // The target is never expanded. The search starts at the target itself, so its VisitedFrom
            // ends up as the last node of a loop back to it.
            if( n == TargetNode ) continue;
            frames.Push( cur );
            onSecond.Push( true );
            frames.Push( n );
            onSecond.Push( false );
            continue;
          }
        }

        n = cur.nLinked2;
        if( n != null )
          if( ( n.VisitedFrom == null ) || ( cur.Dist + 1 < n.Dist ) )
          {
            n.Dist = cur.Dist + 1;
            n.VisitedFrom = cur;
            if( n == TargetNode ) continue;
            frames.Push( n );
            onSecond.Push( false );
          }
      }
    }
  }
}
