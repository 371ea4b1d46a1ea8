/*
 * Pairs a delete command with a method that builds feedback details for a given item.
 */
using System.Windows.Input;

namespace DORTALIX.ViewModels
{
    public interface IDeletableItemList<T>
    {
        ICommand DeleteItemCommand { get; }

        Renledor.Services.UserFeedbackDetails GetDeleteItemData(T item);
    }
}
