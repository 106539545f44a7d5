/*
 * Holds a room's name and Pn text for a grid row, copied once at construction; a null room leaves
 * Name empty and Pn null.
 */
using rsk.Objects;
using telrara.Objects;


namespace rsk.Views
{
    internal class RoomManagerDataRow
    {
        private string _Pn;

        private string _name = string.Empty;

        public RoomManagerDataRow(IRoom room)
        {
            if (room != null)
            {
                _name = room.getName();

                _Pn = room.getPString();
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Pn
        {
            get { return _Pn; }
            set { _Pn = value; }
        }
    }
}
