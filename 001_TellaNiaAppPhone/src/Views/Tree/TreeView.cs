/*
 * A vertical stack that holds the nodes of Nodes as its direct children. Replacing Nodes moves the
 * CollectionChanged subscription from the old list to the new one and rebuilds. Any later change
 * to an observable list rebuilds again. Leaf nodes locate this view by walking up their parents
 * and call OnNodeTapped, which raises NodeTapped to subscribers such as a page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Views.Tree
{
    /// <summary>
    /// Shows the root nodes of Nodes one below the other and raises NodeTapped for a tapped leaf.
    /// </summary>
    public class TreeView : StackLayout
    {
        public static readonly BindableProperty NodesProperty = BindableProperty.Create(nameof(Nodes), typeof(IList<TreeViewNode>), typeof(TreeView), null, propertyChanged: OnNodesChanged);

        public event EventHandler<TreeViewNode> NodeTapped;

        public IList<TreeViewNode> Nodes
        {
            get => (IList<TreeViewNode>)GetValue(NodesProperty);
            set => SetValue(NodesProperty, value);
        }

        public void OnNodeTapped(TreeViewNode node)
        {
            NodeTapped?.Invoke(this, node);
        }

        private static void OnNodesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = (TreeView)bindable;
            // Unsubscribing keeps a replaced list from rebuilding this view when it changes later.
            if (oldValue is INotifyCollectionChanged oldNodes)
                oldNodes.CollectionChanged -= treeView.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newNodes)
                newNodes.CollectionChanged += treeView.OnCollectionChanged;
            treeView.Build();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, even a single add, clears and re-adds every root node.
            Build();
        }

        private void Build()
        {
            Children.Clear();
            // A null Nodes leaves the view empty.
            if (Nodes != null)
            {
                foreach (var node in Nodes)
                {
                    Children.Add(node);
                }
            }
        }
    }
}
