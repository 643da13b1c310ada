/*
 * Kinds of point item: per lesson, per type, or a sum.
 */
namespace SchoolApp.Models
{
    public enum PointItemType
    {
        LessonPoints,
        TypePoints,
        SumPoints
    }
}
