using System.Collections;

public class TalbeniaComparer : IComparer
{
    public int Compare(object x, object y)
    {
        // Orders by loveColor first, then teamOrder, then Name; both arguments must be Talbenia or the
        // casts throw.
        if (((Talbenia)x).loveColor != ((Talbenia)y).loveColor)
        {
            return ((Talbenia)x).loveColor.CompareTo(((Talbenia)y).loveColor);
        }
        else
        {
            if (((Talbenia)x).teamOrder == ((Talbenia)y).teamOrder)
            {
                return ((Talbenia)x).Name.CompareTo(((Talbenia)y).Name);
            }

            return ((Talbenia)x).teamOrder.CompareTo(((Talbenia)y).teamOrder);
        }
    }
}
