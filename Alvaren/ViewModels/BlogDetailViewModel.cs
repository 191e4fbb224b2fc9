using Alvaren.Models;

namespace Alvaren.ViewModels
{
    public class BlogDetailViewModel : BaseViewModel
    {
        public Blog Blog { get; set; }

        /// <summary>
        /// Stores the blog for binding; Title stays empty.
        /// </summary>
        public BlogDetailViewModel(Blog blog)
        {
            Blog = blog;
        }
    }
}
