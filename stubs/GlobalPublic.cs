// Stand-in for the authoring program's GlobalPublic library: the entity classes that the program
// stores scenes in, and the collection base that the canvas module's collections derive from.
// Plain classes: whoever builds an entity graph sets its back references.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GlobalPublic
{
    /// <summary>
    /// 场景实体
    /// </summary>
    public class ESence
    {
        public int FPS { get; set; }
        public Image Image { get; set; }
        public List<EMaterial> Materials { get; } = new List<EMaterial>();
    }

    /// <summary>
    /// 素材实体
    /// </summary>
    public class EMaterial
    {
        public ESence Sence { get; set; }
        public Image Image { get; set; }
        public bool Visible { get; set; }
        public List<EKeyFrame> KeyFrames { get; } = new List<EKeyFrame>();
    }

    /// <summary>
    /// 关键帧实体，时间以毫秒计
    /// </summary>
    public class EKeyFrame
    {
        public EMaterial Material { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Opacity { get; set; }
        public ETweenAnimation TweenAnimation { get; set; }
    }

    /// <summary>
    /// 补间动画实体
    /// </summary>
    public class ETweenAnimation
    {
        public EKeyFrame KeyFrame { get; set; }
        public ETweenFrame StartTweenFrame { get; set; }
        public List<ETweenFrame> TweenFrames { get; } = new List<ETweenFrame>();
    }

    /// <summary>
    /// 补间帧实体，TimePoint为距补间动画开始的毫秒数
    /// </summary>
    public class ETweenFrame
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Opacity { get; set; }
        public int TimePoint { get; set; }
        public int ZIndex { get; set; }
    }

    /// <summary>
    /// 带所有者的集合基类
    /// </summary>
    public class ItemCollection<TOwner, TItem> : IEnumerable<TItem>
    {
        protected TOwner owner;
        private readonly List<TItem> items = new List<TItem>();

        public ItemCollection(TOwner owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public virtual TItem this[int index]
        {
            get { return this.items[index]; }
            set { this.items[index] = value; }
        }

        public virtual int Add(TItem item)
        {
            this.items.Add(item);
            return this.items.Count - 1;
        }

        public virtual void Remove(TItem item)
        {
            this.items.Remove(item);
        }

        public virtual void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        public virtual void Clear()
        {
            this.items.Clear();
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
