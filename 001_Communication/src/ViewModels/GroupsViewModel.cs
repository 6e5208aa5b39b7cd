/*
 * Empty view model; it holds no state and its constructor does nothing.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Communication.Models;

namespace Communication.ViewModels 
{
    public class GroupsViewModel
    {
        public GroupsViewModel()
        {

        }
    }
    
}
