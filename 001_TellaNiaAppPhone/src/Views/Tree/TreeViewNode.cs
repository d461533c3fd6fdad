/*
 * A stack with two fixed rows: a header row and a children row indented by 20 units that is
 * visible only while IsExpanded is true. The public Children collection hides the layout's own
 * children; each change to it copies every node into the indented row and refreshes ExpandSign.
 * Setting Content or ExpandButtonTemplate rebuilds the header, with a view from the template
 * winning over Content. A tap toggles a node that has children and reports a leaf to the nearest
 * enclosing TreeView.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Views.Tree
{
    /// <summary>
    /// One node of the tree: a header (the expand button, or Content without a template) and its
    /// child nodes, shown while expanded.
    /// </summary>
    public class TreeViewNode : StackLayout
    {
        private readonly StackLayout header = new StackLayout { Orientation = StackOrientation.Horizontal };
        /// <summary>
        /// Hidden until IsExpanded is set to true.
        /// </summary>
        private readonly StackLayout childrenLayout = new StackLayout { Padding = new Thickness(20, 0, 0, 0), IsVisible = false };
        private View content;
        private DataTemplate expandButtonTemplate;
        private string icon;
        private bool isExpanded;

        /// <summary>
        /// Hides StackLayout.Children; code that holds the node as a StackLayout or Layout sees the
        /// header and children rows instead.
        /// </summary>
        public new ObservableCollection<TreeViewNode> Children { get; } = new ObservableCollection<TreeViewNode>();

        public View Content
        {
            get => content;
            set
            {
                content = value;
                // Rebuilt on each set, so the order in which Content and the template are assigned
                // does not matter.
                BuildHeader();
            }
        }

        public DataTemplate ExpandButtonTemplate
        {
            get => expandButtonTemplate;
            set
            {
                expandButtonTemplate = value;
                BuildHeader();
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                icon = value;
                OnPropertyChanged(nameof(Icon));
                // A leaf's ExpandSign is its Icon, so that change is raised as well.
                OnPropertyChanged(nameof(ExpandSign));
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                // Showing or hiding the indented row is what expands or collapses the node on
                // screen.
                childrenLayout.IsVisible = value;
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(ExpandSign));
            }
        }

        /// <summary>
        /// "+" or "-" for a node with children, the icon (the document's extension) for a leaf.
        /// </summary>
        public string ExpandSign => Children.Count > 0 ? (IsExpanded ? "-" : "+") : Icon;

        public TreeViewNode()
        {
            // Zero spacing keeps the header and the children row flush.
            Spacing = 0;
            base.Children.Add(header);
            base.Children.Add(childrenLayout);
            // Each change rebuilds the whole indented row; adding a third node clears the row and
            // adds all three again.
            Children.CollectionChanged += (s, e) =>
            {
                childrenLayout.Children.Clear();
                foreach (var node in Children)
                {
                    childrenLayout.Children.Add(node);
                }
                // The first child turns a leaf's icon into "+", and removing the last child turns
                // it back into the icon.
                OnPropertyChanged(nameof(ExpandSign));
            };
        }

        /// <summary>
        /// A node with children expands or collapses; a leaf is handed to the tree view.
        /// </summary>
        public void OnTapped()
        {
            if (Children.Count > 0)
            {
                IsExpanded = !IsExpanded;
                return;
            }
            // For a root node the parent is the TreeView itself; a nested node passes through its
            // parent's children row and parent node first. Without a TreeView above, the tap is
            // dropped.
            Element element = Parent;
            while (element != null && !(element is TreeView))
            {
                element = element.Parent;
            }
            (element as TreeView)?.OnNodeTapped(this);
        }

        private void BuildHeader()
        {
            header.Children.Clear();
            // The template creates a fresh view on each rebuild; with no template, or one whose
            // content is not a View, Content is used.
            var view = ExpandButtonTemplate?.CreateContent() as View ?? Content;
            // With neither, the header row stays empty.
            if (view != null)
            {
                header.Children.Add(view);
            }
        }
    }
}
