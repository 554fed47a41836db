/*
 * Declares an empty class in the Models namespace, with no fields, methods or behavior.
 */
namespace ExpertWidget.Models
{
    class AutoScrollToSelect
    {
    }
}
