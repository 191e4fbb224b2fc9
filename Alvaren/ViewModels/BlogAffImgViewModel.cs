using Alvaren.Models;

namespace Alvaren.ViewModels
{
    public class BlogAffImgViewModel : BaseViewModel
    {
        public Blog Blog { get; set; }

        /// <summary>
        /// Stores the blog for binding; Title stays empty.
        /// </summary>
        public BlogAffImgViewModel(Blog blog)
        {
            Blog = blog;
        }
    }
}
