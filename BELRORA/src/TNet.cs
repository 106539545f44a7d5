/*
 * Turns a bitmap, where exact red pixels are obstacle cells, into a graph of cell-corner nodes.
 * Directed links run along every edge between an obstacle cell and a free cell. GetContours then
 * picks each node not yet used and extracts the shortest closed loop through it as one contour.
 * Pixels outside the image count as obstacles, so free areas touching the border are closed as
 * well.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;


namespace BELRORA
{
  /// <summary>
  /// Граф блоков без описанных стен ( решётка-сетка граней ячейки )
  /// </summary>
  public class TNet
  {
    /// <summary>
    /// Nodes sit on cell corners, so there is one more than the pixel count per axis; a 3×2 bitmap
    /// gives a 4×3 node grid.
    /// </summary>
    private int Width;
    private int Height;
    /// <summary>
    /// Rows are indexed by y and columns by x; a null entry is a corner that no boundary passes
    /// through.
    /// </summary>
    List< List< TNode > > _Nodes;


    private bool isCellObst( int x, int y, Bitmap bmp )
    {
      if( ( x < 0 ) || ( x >= bmp.Width ) )
        return true;
      if( ( y < 0 ) || ( y >= bmp.Height ) )
        return true;
      // ToArgb compares alpha as well, so only opaque pure red counts as an obstacle.
      return ( ( bmp.GetPixel( x, y ).ToArgb() == System.Drawing.Color.Red.ToArgb() ) );
    }

    public TNet( System.Drawing.Bitmap bmp )
    {
      Width = bmp.Width + 1;
      Height = bmp.Height + 1;

      CreateNodesEmpty( Width, Height );

      // X runs one column past the last pixel and Y one row past, so edges between edge cells and
      // the outside are also created.
      for( int X = 0; X < Width; X++ )
        for( int Y = 0; Y < Height; Y++ )
        {
          bool c1 = isCellObst( X, Y, bmp );
          bool cLeft = isCellObst( X - 1, Y, bmp );
          bool cDown = isCellObst( X, Y - 1, bmp );

          // The link direction depends on which side is the obstacle, so the links around any
          // region chain head to tail into a cycle.
          if( cLeft && ( !c1 ) )
          {
            TNode o = GetNewNode( X, Y + 1 );
            TNode o2 = GetNewNode( X, Y );
            if( o.nLinked1 == null ) o.nLinked1 = o2;
                                else o.nLinked2 = o2;
          }
          else
            if( ( !cLeft ) & c1 )
            {
              TNode o = GetNewNode( X, Y );
              TNode o2 = GetNewNode( X, Y + 1 );
              if( o.nLinked1 == null ) o.nLinked1 = o2;
                                  else o.nLinked2 = o2;
            }
            
          // Сделаем связи вертикальные
          if( cDown && ( !c1 ) )
          {
            TNode o = GetNewNode( X, Y );
            TNode o2 = GetNewNode( X + 1, Y );
            if( o.nLinked1 == null ) o.nLinked1 = o2;
                                else o.nLinked2 = o2;
          }
          else
            if( ( !cDown ) & c1 )
            {
              TNode o = GetNewNode( X + 1, Y );
              TNode o2 = GetNewNode( X , Y );
              if( o.nLinked1 == null ) o.nLinked1 = o2;
                                  else o.nLinked2 = o2;
            }
        }
    }

    /// <summary>
    /// Contours are appended to contlist, which is not cleared first.
    /// </summary>
    public void GetContours( List< TContour > contlist )
    {
      for( int X = 0; X < Width; X++ )
        for( int Y = 0; Y < Height; Y++ )
        {
          TNode node = GetNode( X, Y );
          if( node != null )
          {
            node.inContour = false;
          }
        }
      for( int X = 0; X < Width; X++ )
        for( int Y = 0; Y < Height; Y++ )
        {
          {
            {
              TNode node = GetNode( X, Y );
              if( node != null && !node.inContour )
              {
                TContour cont = new TContour();
                contlist.Add( cont );
                GetMinPath( node, cont );
              }
            }
          }
        }
    }

    /// <summary>
    /// Получить блок по заданным координатам
    /// </summary>
    /// <param name="x"> - Координата по оси X </param>
    /// <param name="y"> - Координата по оси Y </param>
    /// <returns> Возвращает блок или null, если блока нет </returns>
    private TNode GetNode( int x, int y )
    {
      return _Nodes[ y ][ x ];
    }


    private void SetNode( int x, int y, TNode node )
    {
      _Nodes[ y ][ x ] = node;
    }


    private void CreateNodesEmpty( int width, int height )
    {
      // This creates a list of height null rows, then replaces each with width null entries; the
      // loop variable x counts rows here.
      _Nodes = new List< List< TNode >>( new List< TNode >[height] );

      for( int x = 0; x < _Nodes.Count; x++ )
      {
         _Nodes[ x ] = new List< TNode >( new TNode[width] );
      }
    }

    /// <summary>
    /// Edges meeting at a corner share one node object, which is what lets links form chains.
    /// </summary>
    private TNode GetNewNode( int x, int y )
    {
      TNode node = GetNode( x, y );
      if( node == null )
      {
         node = new TNode( x, y );
         SetNode( x, y, node );
      }
      return node;
    }


    /// <summary>
    /// Построить кратчайший замкнутый путь от блока и добавить его в контур
    /// </summary>
    /// <param name="node"> - Блок, относительно которого необходимо получить кратчайший путь </param>
    /// <param name="cont"> - Контур из кратчайших путей </param>
    private void GetMinPath( TNode node, TContour cont )
    {
      // Сбрасываем данные грани контура
      for(int x = 0; x < Width; x++ )
        for(int y = 0; y < Height; y++ )
        {
          TNode n = GetNode( x, y );
          if( n != null )
          {
            // 1000000 marks a node as not yet reached, and VisitedFrom null means it has no
            // predecessor.
            n.Dist = 1000000;
            n.VisitedFrom = null;
          }
        }

      node.Dist = 0;
      node.VisitedFrom = null;
      // The search starts at the node with the node itself as target, so node.VisitedFrom ends up
      // as the predecessor on the shortest loop back to it.
      node.ProcessNodes( node );
      TNode n2 = node.VisitedFrom;

      // The walk follows predecessors and adds each point at the front, so the contour ends in
      // forward order. For loop A→B→C→A it adds C, then B, then finally A, giving A,B,C.
      do
      {
        cont.AddFirst(new System.Drawing.Point(n2.x, n2.y));
        n2.inContour = true;
        n2 = n2.VisitedFrom;
      }
      while( n2 != node );

      cont.AddFirst(new System.Drawing.Point(n2.x, n2.y));
      n2.inContour = true;
    }
  }
}
