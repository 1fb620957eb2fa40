/*
 * Checks SynoRel's pools, fixed-point vectors, ProtectedFloat, Variable wrappers, PluckableStack,
 * and its observable map and sequence views. Pool tests pass Make, Off, On and Dis, which append
 * tokens tagged with the item's id to the shared log. Comparing Take's output with an expected
 * string then shows which pool functions ran, on which item, and in what order. Observable tests
 * attach Watch, which logs added, removed, updated and change events the same way. xUnit builds a
 * new instance for each test, so log and made start empty and item ids start at 1 in every test.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FennoBex;
using SynoRel.datastructure;
using SynoRel.observable;
using SynoRel.pooling;
using SynoRel.primitives;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SynoRelTests
    {
        /// <summary>
        /// Counts its clear calls and carries the inPool flag that the monitored pool sets.
        /// </summary>
        public class Item : IPoolObject, IMonitoredPoolObject
        {
            public int id, cleared;
            public bool inPool { get; set; }
            public void clear() => cleared++;
        }

        readonly List<string> log = new List<string>();
        int made;

        /// <summary>
        /// made is incremented before use, so the first item in a test is 1 and is logged as new1.
        /// </summary>
        Item Make() { log.Add("new" + ++made); return new Item { id = made }; }
        /// <summary>
        /// Uses i?.id, so a null item would log a bare "off".
        /// </summary>
        void Off(Item i) => log.Add("off" + i?.id);
        void On(Item i) => log.Add("on" + i.id);
        void Dis(Item i) => log.Add("dis" + i.id);

        /// <summary>
        /// Returns the events logged since the last call and clears them, so each assertion sees
        /// only its own step.
        /// </summary>
        string Take()
        {
            var s = string.Join(" ", log);
            log.Clear();
            return s;
        }

        /// <summary>
        /// Formats are +k=v for added, -k=v for removed, ~k=new/old for updated, and |n for a
        /// change notification whose count is n.
        /// </summary>
        void Watch<K, V>(Observable<K, V> o)
        {
            o.onAdded.register((k, v) => log.Add($"+{k}={v}"));
            o.onRemoved.register((k, v) => log.Add($"-{k}={v}"));
            o.onUpdated.register((k, v, old) => log.Add($"~{k}={v}/{old}"));
            o.onChanged.register(c => log.Add($"|{c.count}"));
        }

        [Fact]
        public void ObjectPoolsRunTheirFunctions()
        {
            // The size of 2 preloads two items, each made and then passed to Off.
            var pool = new ObjectPool<Item>(Make, Off, On, Dis, 2);
            Assert.Equal("new1 off1 new2 off2", Take());
            var a = pool.pop();
            var b = pool.pop();
            var c = pool.pop();
            // Pops take the most recently preloaded item first (2, then 1). Once the pool is
            // empty, Make runs and the new item still gets On.
            Assert.Equal("on2 on1 new3 on3", Take());
            Assert.Equal(3, pool.generatedNum);
            pool.push(a);
            pool.push(c);
            Assert.Same(c, pool.pop());
            pool.flush();
            // a is item 2 and c is item 3. Both pushes run Off, the pop hands back c, the last
            // pushed, and flush disposes a, the one item left.
            Assert.Equal("off2 off3 on3 dis2", Take());
            Assert.Equal(0, pool.count);
            pool.push(b);
            pool.dispose();
            // A push after flush still pools: b (item 1) gets Off, and dispose then runs Dis on
            // it.
            Assert.Equal("off1 dis1", Take());

            var keep = new KeepAlivePool<Item>(Make, Off, On, Dis, 1);
            var k = keep.pop();
            keep.push(k);
            Assert.Same(k, keep.pop());
            keep.flush();
            keep.dispose();
            // After the second pop the pool holds nothing, so flush and dispose add nothing to the
            // log.
            Assert.Equal("new4 off4 on4 off4 on4", Take());

            var ctor = new CtorObjectPool<Item>(1);
            var item = ctor.pop();
            ctor.push(item);
            Assert.Same(item, ctor.pop());
            Assert.Equal(2, item.cleared);
        }

        [Fact]
        public void ThreadSafeObjectPoolConstructorsWireTheirFunctions()
        {
            var pools = new[] {
                new ThreadSafeObjectPool<Item>(Make), new ThreadSafeObjectPool<Item>(Make, 1),
                new ThreadSafeObjectPool<Item>(Make, Dis, 1), new ThreadSafeObjectPool<Item>(Make, On, Dis, 1),
                new ThreadSafeObjectPool<Item>(Make, Off, On, Dis, 1) };
            // The constructor without a size preloads nothing, and each of the others preloads one
            // item.
            Assert.Equal(new[] { 0, 1, 1, 1, 1 }, pools.Select(p => p.count));
            Take();
            foreach (var p in pools) {
                var i = p.pop();
                p.push(i);
                p.dispose();
            }
            // Traced per pool: the first has no item, so its pop makes item 5. The Make-only pool
            // holding item 1 logs nothing. Item 2's pool only disposes, item 3's pool adds On, and
            // item 4's pool logs On, Off and Dis. Each constructor runs only the functions passed
            // to it.
            Assert.Equal("new5 dis2 on3 dis3 on4 off4 dis4", Take());
        }

        [Fact]
        public void PoolSkipsPushedNullsAndPreloadOnlyTopsUp()
        {
            var pool = new ObjectPool<Item>(Make, Off, On, Dis, 1);
            pool.pop();
            // The null push is dropped without calling Off, so no bare "off" is logged and the
            // count stays 0.
            pool.push(null);
            Assert.Equal(0, pool.count);
            // preload counts every item the pool has made, including the one still out. With item
            // 1 out, preload(3) makes items 2 and 3 to reach three, and preload(2) then makes
            // none.
            pool.preload(3);
            pool.preload(2);
            Assert.Equal(2, pool.count);
            Assert.Equal("new1 off1 on1 new2 off2 new3 off3", Take());
        }

        [Fact]
        public void MonitoredPoolStillPoolsADoublePush()
        {
            var pool = new MonitoredCtorObjectPool<Item>();
            var o = pool.pop();
            Assert.False(o.inPool);
            pool.push(o);
            // Pushing the same object twice is accepted: it is cleared each time and counted twice
            // in the pool.
            pool.push(o);
            Assert.True(o.inPool);
            Assert.Equal(2, o.cleared);
            Assert.Equal(2, pool.count);
            Assert.Same(o, pool.pop());
            Assert.False(o.inPool);
        }

        [Fact]
        public void BulkPoolReusesWithinABulkAndReturnsAtItsEnd()
        {
            var pool = new BulkObjectPool<Item>(Make, Off, On, Dis, 0);
            pool.beginBulkOp();
            var a = pool.pop();
            // Inside a bulk operation a push does not run Off, and the next pop hands the pushed
            // item straight back.
            pool.push(a);
            Assert.DoesNotContain("off1", log);
            Assert.Same(a, pool.pop());
            pool.push(a);
            // Finishing the bulk runs Off on the item still pushed. The item stays pooled, since
            // the next pop returns it and made is still 1.
            pool.finishBulkOp();
            Assert.Equal("off1", log.Last());
            Assert.Same(a, pool.pop());
            Assert.Equal(1, made);
        }

        [Fact]
        public void ListAndArrayPoolsHandBackWhatWasReleased()
        {
            ListPool<Item>.Clear();
            ListPool<Item>.Warmup(2, 8);
            Assert.Equal(2, ListPool<Item>.GetSize());
            var a = ListPool<Item>.Claim();
            a.Add(new Item());
            a.Recycle();
            Assert.Empty(a);
            Assert.Same(a, ListPool<Item>.Claim());
            ListPool<Item>.Release(a);
            // The pool now holds a and one warmup list. Claim(100) takes the other list, with a
            // capacity of at least 100, and Claim(8) takes a, so the size ends at 0.
            var big = ListPool<Item>.Claim(100);
            Assert.NotSame(a, big);
            Assert.True(big.Capacity >= 100);
            Assert.Same(a, ListPool<Item>.Claim(8));
            Assert.Equal(0, ListPool<Item>.GetSize());
            ListPool<Item>.Release(big);
            ListPool<Item>.Clear();
            Assert.Equal(0, ListPool<Item>.GetSize());

            var arr = ArrayPool<Item>.Shared.Rent(16);
            arr[0] = new Item();
            // Recycle returns the array to ArrayPool.Shared and clears it, so the next rent of
            // that size gets it back with a null first slot. Recycle on a null array does not
            // throw.
            arr.Recycle();
            ((Item[])null).Recycle();
            var again = ArrayPool<Item>.Shared.Rent(16);
            Assert.Same(arr, again);
            Assert.Null(again[0]);
        }

        [Fact]
        public void FixedVectorsComputeCompareAndConvert()
        {
            var a = Vector2Fixed.Create(3, 4);
            // A 3-4-5 triangle: the magnitude is 5 to three decimals once converted to float.
            Assert.Equal(5f, a.magnitude.toFloat(), 3);
            Assert.True(a + Vector2Fixed.One - Vector2Fixed.Right == Vector2Fixed.Create(3, 5));
            Assert.True(a.Multiply((FixedPoint)0.5) == a / (FixedPoint)2.0 && a.Add(a) != a);
            var b = Vector3Fixed.Create(1, 2, 2);
            Assert.Equal(3f, b.magnitude.toFloat(), 3);
            // (2,4,4) minus one is (1,3,3), doubled is (2,6,6), and divided by 4 is (0.5,1.5,1.5).
            Assert.True((b + b - Vector3Fixed.One) * (FixedPoint)2.0 / (FixedPoint)4.0 == Vector3Fixed.Create(0.5, 1.5, 1.5));
            Assert.True(b.Add(b) == b.Multiply((FixedPoint)2.0) && b != Vector3Fixed.Zero);
            // The XZ conversions move the 2D y into z and back, leaving y at 0 in 3D.
            Assert.Equal(Vector3Fixed.Create(3, 0, 4), a.toVector3FixedXZ());
            Assert.Equal(a, a.toVector3FixedXZ().toVector2FixedXZ());
            var v2 = a.toVector2();
            Assert.Equal((3f, 4f), (v2.x, v2.y));
            Assert.Equal(new Vector3(3, 0, 4), a.toVector3XZ());
            Assert.Equal(new Vector3(1, 2, 2), b.toVector3());
        }

        // One angle past the middle of each quadrant, where rounding the quadrant picks the next one.
        [Theory]
        [InlineData(60)]
        [InlineData(150)]
        [InlineData(240)]
        [InlineData(330)]
        public void UnitAngleLandsInItsQuadrant(double degrees)
        {
            // x takes the sine and y the cosine, so 0 degrees points along +y and angles turn
            // toward +x.
            var v = Vector2Fixed.CreateFromUnitAngle(degrees);
            Assert.Equal((float)Math.Sin(degrees * Math.PI / 180), v.x.toFloat(), 3);
            Assert.Equal((float)Math.Cos(degrees * Math.PI / 180), v.y.toFloat(), 3);
        }

        [Fact]
        public void ProtectedFloatKeepsItsValueScrambled()
        {
            var p = new ProtectedFloat();
            p.value = 3.25f;
            // Reads the private bytes field by reflection to show that the stored bytes are not
            // the float's raw bytes.
            var stored = typeof(ProtectedFloat).GetField("bytes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
            Assert.NotEqual(BitConverter.GetBytes(3.25f), (byte[])stored);
            Assert.Equal(3.25f, p.value);
            p.value = -1234.5678f;
            Assert.Equal(-1234.5678f, p.value);
            // A second read gives the same value, so reading does not change what is stored.
            Assert.Equal(-1234.5678f, p.value);
        }

        [Fact]
        public void VariablesFireOnSetAndTheirOperatorsKeepTheirType()
        {
            var v = new VariableInt(1);
            var seen = new List<int>();
            v.handle(seen.Add);
            var own = v.explicitHandle(x => seen.Add(-x));
            // setValue runs both handlers (2 and -2). setValueNoTrigger then sets 5 without
            // calling either.
            v.setValue(2);
            v.setValueNoTrigger(5);
            // The compound operators update v itself and notify: 5+3 fires 8 and -8, then 8-1
            // fires 7 and -7.
            v += new VariableInt(3);
            v -= new VariableInt(1);
            // With a plain int the operators give an int: 7+1=8 and 7-1=6, and v converts to 7.
            int sum = v + 1, diff = v - 1, whole = v;
            Assert.Equal((8, 6, 7), (sum, diff, whole));
            // unhandle removes only the handler that handle added, so 9 reaches just the explicit
            // one as -9. After own.unregister, 10 reaches neither.
            v.unhandle();
            v.setValue(9);
            own.unregister();
            v.setValue(10);
            Assert.Equal(new[] { 2, -2, 8, -8, 7, -7, -9 }, seen);

            var vf = new VariableFloat(1f);
            vf += new VariableFloat(2f);
            float f = vf - 0.5f, fw = vf;
            double d = new VariableDouble(2) + 0.25;
            // Float: 1+2=3 and 3-0.5=2.5. Double: 2+0.25=2.25.
            Assert.Equal((2.5f, 3f, 2.25), (f, fw, d));
        }

        [Fact]
        public void VariableLongSubtractsAndConvertsAsLong()
        {
            // 2^53+1 cannot be held exactly in a double, so these results show that subtraction
            // and conversion stay in long arithmetic.
            var v = new VariableLong(9007199254740993L);
            long r = v - 2L, whole = v;
            Assert.Equal(9007199254740991L, r);
            Assert.Equal(9007199254740993L, whole);
        }

        [Fact]
        public void PluckableStackPopsPeeksPlucksAndThrowsWhenEmpty()
        {
            var s = new PluckableStack<string>();
            foreach (var x in new[] { "a", "b", "c", "b" }) s.push(x);
            // pluck removes the deepest match, the first b pushed. The top is still the later b,
            // and pops run b, c, a.
            Assert.True(s.pluck("b"));
            Assert.False(s.pluck("z"));
            Assert.Equal("b", s.peek());
            Assert.Equal(new[] { "b", "c", "a" }, new[] { s.pop(), s.pop(), s.pop() });
            Assert.Throws<InvalidOperationException>(() => s.pop());
            Assert.Throws<InvalidOperationException>(() => s.peek());
        }

        [Fact]
        public void ValueMappedMapFollowsItsOriginInAndOutOfBulk()
        {
            var src = new MutableMap<string, int>();
            src.add("a", 1);
            var m = new ValueMappedMap<string, int, string>(src, v => "#" + v);
            // The map applies the function to its origin's values, so a=1 reads as #1.
            Assert.Equal("#1", m["a"]);
            Watch(m);
            src.add("b", 2);
            Assert.Equal("+b=#2 |1", Take());
            src.bulk(() => { src["a"] = 3; src.remove("b"); src.add("c", 4); });
            // Inside bulk, the three edits each raise their own event, and one change notification
            // with count 3 follows at the end.
            Assert.Equal("~a=#3/#1 -b=#2 +c=#4 |3", Take());
            Assert.Equal(new[] { "a#3", "c#4" }, m.OrderBy(kv => kv.Key).Select(kv => kv.Key + kv.Value));
            Assert.Equal(2, m.count);
        }

        [Fact]
        public void SortedSeqFollowsItsOriginAndResortsOnAKeyChange()
        {
            var seq = new MutableSeq<string>(new[] { "a3", "b5" });
            // The key is the string's digit. With false the higher key comes first, so b5 precedes
            // a3.
            var s = new SortedSeq<int, string>(seq, v => v[1] - '0', false);
            Watch(s);
            seq.add("c4");
            seq[0] = "x3";
            seq[1] = "b1";
            // c4 lands at index 1. x3 keeps key 3, so it is an update at index 2. b1 changes key,
            // so it is a removal from index 0 plus an add at index 2, in one change with count 2.
            Assert.Equal("+1=c4 |1 ~2=x3/a3 |1 -0=b5 +2=b1 |2", Take());
            Assert.Equal(new[] { "c4", "x3", "b1" }, s.asEnumerable());
            Assert.Equal("x3", s[1]);
            seq.clear();
            // The origin clears from its back (c4, b1, x3), each removed at its index in the
            // sorted view at that moment.
            Assert.Equal("-0=c4 -1=b1 -0=x3 |3", Take());
            Assert.Equal(0, s.count);
        }

        [Fact]
        public void ShiftedIndexSeqShiftsBothWaysWrapsAndFollowsItsOrigin()
        {
            var seq = new MutableSeq<string>(new[] { "a", "b", "c", "d", "e" });
            var v = new ShiftedIndexSeq<string>(seq, 2);
            Assert.Equal("cdeab", string.Concat(v.asEnumerable()));
            Watch(v);
            v.shift(9);
            // Shift sets the start, and 9 wraps to 4 on five items. Going from 2 to 4 moves c,
            // then d, from the front to the back, one removal and one add each, in one change with
            // count 4.
            Assert.Equal("+5=c -0=c +5=d -0=d |4", Take());
            Assert.Equal("eabcd", string.Concat(v.asEnumerable()));
            v.shift(1);
            // Going from 4 back to 1 steps backward three times, moving d, c and b from the back
            // to the front: six events in one change.
            Assert.Equal("-4=d +0=d -4=c +0=c -4=b +0=b |6", Take());
            Assert.Equal("bcdea", string.Concat(v.asEnumerable()));
            seq[0] = "A";
            // Origin index 0 now sits at view index 4, so the assignment is an update there.
            Assert.Equal("~4=A/a |1", Take());
            Assert.Equal("A", v[4]);
        }

        [Fact]
        public void ShiftedStartFollowsAddsAndRemovesInFrontOfIt()
        {
            var seq = new MutableSeq<int>(new[] { 5 });
            var v = new ShiftedIndexSeq<int>(new SortedSeq<int, int>(seq, x => x, true), 0);
            Watch(v);
            seq.add(3);
            // True sorts ascending, so 3 goes before 5. Being in front of the start, it moves the
            // start to 1, which keeps 5 at view index 0 and puts 3 at the end.
            Assert.Equal("+1=3 |1", Take());
            Assert.Equal(new[] { 5, 3 }, v.asEnumerable());
            Assert.Equal(5, v[0]);

            // Removing in front of the start, and at the start when it is the last element.
            seq = new MutableSeq<int>(new[] { 10, 20, 30, 40 });
            var sorted = new SortedSeq<int, int>(seq, x => x, true);
            v = new ShiftedIndexSeq<int>(sorted, 2);
            Watch(v);
            seq[0] = 50;
            // Changing 10 to 50 is a removal then an add in the sorted view. 10 lies in front of
            // the start, so it leaves from view index 2 and the start drops to 1 to keep 30 first.
            // 50 then joins at view index 2.
            Assert.Equal("-2=10 |1 +2=50 |1", Take());
            Assert.Equal(new[] { 30, 40, 50, 20 }, v.asEnumerable());
            Assert.Equal(30, v[0]);
            // shift(3) puts the start on 50, the last element.
            v.shift(3);
            Take();
            seq[0] = 25;
            // Removing the start while it is last moves the start to index 0 (20), and 25 then
            // joins at view index 1.
            Assert.Equal("-0=50 |1 +1=25 |1", Take());
            Assert.Equal(new[] { 20, 25, 30, 40 }, v.asEnumerable());
            // A start of 6 on four elements reads from index 0.
            var past = new ShiftedIndexSeq<int>(sorted, 6);
            Assert.Equal(20, past[0]);
            Assert.Equal(new[] { 20, 25, 30, 40 }, past.asEnumerable());
        }
    }
}
