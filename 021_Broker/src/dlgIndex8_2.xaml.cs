/*
 * Extension methods that expand every node of a WPF TreeView, or expand the path to a given data
 * item and select it. Both walk containers through each level's ItemContainerGenerator, which
 * creates TreeViewItems lazily. When a node has just been expanded and its child containers are
 * not generated yet, the walk subscribes a one-shot StatusChanged handler and continues into that
 * node once generation finishes. Part of the work can therefore finish later on the dispatcher
 * rather than before the call returns.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using DevExpress.Xpf.Ribbon;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using Broker;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;
using CommonLib;

namespace Broker 
{
   public static  class TreeViewHelper
    {
       public static void ExpandAll(this TreeView treeView)
       {
           ExpandSubContainers(treeView);
       }
       private static void ExpandSubContainers(ItemsControl parentContainer)
       {
           // Пробегаемся по всем дочерним CONTAINERам.
           foreach (object item in parentContainer.Items)
           {
               // ContainerFromItem yields null for items whose container has not been generated,
               // and such items are skipped rather than expanded.
               TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
               if (currentContainer != null && currentContainer.Items.Count > 0)
               {
                   // Разворачиваем TreeViewItem
                   currentContainer.IsExpanded = true;

                   // Рекурсивно пробегаемся по всем дочерним элементам.
                   if (currentContainer.ItemContainerGenerator.Status !=
                       GeneratorStatus.ContainersGenerated)
                   {
                       // Создаем anonymous method to handle the StatusChanged event.
                       EventHandler eh = null;
                       eh = delegate
                       {
                           if (currentContainer.ItemContainerGenerator.Status ==
                               GeneratorStatus.ContainersGenerated)
                           {
                               ExpandSubContainers(currentContainer);
                               // The handler removes itself after it has run, so later
                               // regenerations of this node do not start the expansion again.
                               currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                           }
                       };
                       currentContainer.ItemContainerGenerator.StatusChanged += eh;
                   }
                   else
                   {
                       ExpandSubContainers(currentContainer);
                   }
               }
           }
       }
       public static void SelectItem(this TreeView treeView, object item)
       {
           ExpandAndSelectItem(treeView, item);
       }
       private static bool ExpandAndSelectItem(ItemsControl parentContainer, object itemToSelect)
       {
           // Проверяем, что элемент принадлежит к текущему ItemControl.


           foreach (object item in parentContainer.Items)
           {
               TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
               // Items are compared by reference because both sides are typed object, so an equal
               // but distinct object is not matched.
               if (item == itemToSelect && currentContainer != null)
               {
                   // SELECT THE CONTAINER.
                   currentContainer.IsSelected = true;
                   currentContainer.BringIntoView();
                   currentContainer.Focus();
                   return true;
               }
           }
           // Если элемент выше не найден, то рекурсивно пробегаем по всем дочерним ItemControl. 
           foreach (object item in parentContainer.Items)
           {
               TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
               if (currentContainer != null && currentContainer.Items.Count > 0)
               {
                   // The earlier expansion state is kept so that a subtree searched without
                   // success can be put back as it was.
                   bool expand = currentContainer.IsExpanded;
                   // Расширяем родительский контейнер
                   currentContainer.IsExpanded = true;

                   // With children already generated, the search recurses at once and stops at the
                   // first hit. For example, with the target one level under the second root node,
                   // the first root is expanded, searched and restored, then the second is
                   // expanded and its child is selected.
                   if (currentContainer.ItemContainerGenerator.Status !=
                       GeneratorStatus.ContainersGenerated)
                   {
                       EventHandler eh = null;
                       eh = delegate
                       {
                           if (currentContainer.ItemContainerGenerator.Status ==
                               GeneratorStatus.ContainersGenerated)
                           {
                               // In the deferred case a failed search collapses the node instead
                               // of restoring its earlier state. By then the outer call has
                               // already returned false for this branch and moved on to the
                               // siblings.
                               if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                                   currentContainer.IsExpanded = false;
                               currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                           }
                       };
                       currentContainer.ItemContainerGenerator.StatusChanged += eh;
                   }
                   else if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                       currentContainer.IsExpanded = expand;
                   else return true;
               }
           }
           // False means the item was not selected synchronously; a pending StatusChanged handler
           // can still select it later.
           return false;
       }
    }
}
