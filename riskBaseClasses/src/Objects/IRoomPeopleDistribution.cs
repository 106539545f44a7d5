/*
 * Ordered entry linking one room to a qnm value.
 */
using telrara.Objects;

namespace rsk.Objects {
    public interface IRoomPeopleDistribution: IOrderedObject{
        IRoom LinkedRoom { get; set; }
        double qnm { get; set; }
    }
}
