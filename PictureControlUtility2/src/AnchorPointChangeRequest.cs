/*
 * Collects anchor-point change requests in a lock-guarded queue that a consumer drains in one
 * call, and merges back-to-back edits of the same point. PushAnchorPointChangeRequest records a
 * request and keeps a dictionary entry for the current point index. It remembers the last index
 * pushed, then runs the main window's PCUViewModel ToneCurveUpdate command.
 * PopAllAnchorPointChangeRequest returns a copy of the queued requests and empties the queue. Each
 * AnchorPointChangeRequest raises a property-changed notification when its type or points change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PictureControlUtility2;


namespace PictureControlUtility2
{
    internal class AnchorPointChangeRequestManager
    {
        /// <summary>
        /// Guards the queue, the dictionary and lastIndex; both public methods hold it, so a push
        /// and a pop never interleave.
        /// </summary>
        private object anchorPointLockObject = new object();
        List<AnchorPointChangeRequest> _anchorPointChangeRequestQueue = new List<AnchorPointChangeRequest>();
        /// <summary>
        /// Holds at most one entry: each push for a new index first removes the previous index's
        /// entry.
        /// </summary>
        System.Collections.Generic.Dictionary<int, AnchorPointChangeRequest> modifyRequestDicitionary = new System.Collections.Generic.Dictionary<int, AnchorPointChangeRequest>();
        /// <summary>
        /// -1 means nothing has been pushed yet; an index of -1 is also always treated as a new
        /// point.
        /// </summary>
        private int lastIndex = -1;

        public void PushAnchorPointChangeRequest(int index, AnchorPointChangeRequest.Type type, pcu.PCUPoint target, pcu.PCUPoint newVal)
        {
            lock (anchorPointLockObject)
            {

                //対象の点が変わったか、新規の点なら、インデックスに対応した要求はこれまでのものから変わる

                if (lastIndex != index || index == -1)
                {
                    // Removing the previous index keeps the dictionary down to the single point
                    // currently being edited.
                    modifyRequestDicitionary.Remove(lastIndex);

                    //Modify要求を登録
                    var newRequest = new AnchorPointChangeRequest(type, target, newVal);
                    _anchorPointChangeRequestQueue.Add(newRequest);
                    modifyRequestDicitionary.Add(index, newRequest);

                }

                else
                {
                    AnchorPointChangeRequest checkRequest = null;

                    //Modify要求がある
                    if (modifyRequestDicitionary.ContainsKey(index))
                    {
                        checkRequest = modifyRequestDicitionary[index];
                    }

                    //変える前のポイントが違う
                    if (checkRequest.TargetPoint.X != target.X)
                    {
                        _anchorPointChangeRequestQueue.Add(new AnchorPointChangeRequest(type, target, newVal));
                    }

                    // 前回の要求と同じ点で、キューに要求が残っている
                    else if (_anchorPointChangeRequestQueue.Count > 0)
                    {
                        // 最後の要求は同じものならまとめる

                        var latest = _anchorPointChangeRequestQueue.Last();

                        // The last queued request belongs to this index. For example, two Modify
                        // pushes for index 2 while the first is still queued update that one
                        // request's NewPoint, so the consumer sees a single move to the final
                        // position.
                        if (latest.RequestType == type)
                        {
                            latest.NewPoint = newVal;
                            // Keeps the dictionary request in step, so later pushes start from the
                            // latest position.
                            checkRequest.NewPoint = newVal;
                        }

                        //種類が違うなら新規に同じ点の要求を追加
                        else
                        {
                            _anchorPointChangeRequestQueue.Add(new AnchorPointChangeRequest(type, target, newVal));
                        }
                    }

                    else
                    {
                        //要求がないなら、Modifyの要求をキューに登録して、Modify要求の新規点をアップデートする。
                        _anchorPointChangeRequestQueue.Add(new AnchorPointChangeRequest(type, checkRequest.NewPoint, newVal));
                        checkRequest.NewPoint = newVal;
                    }
                }

                lastIndex = index;


                //アンカーポイントの要求が登録されたからトーンカーブの更新をPCUViewModelへ伝える
                var vm = App.AppMainWindow.DataContext as PCUViewModel;

                // The command runs only when CanExecute allows it, and it runs while the lock is
                // still held.
                if (vm.ToneCurveUpdate.CanExecute(null))
                {
                    vm.ToneCurveUpdate.Execute(null);
                }
            }
        }


        // 変更依頼リストを取得する
        public List<AnchorPointChangeRequest> PopAllAnchorPointChangeRequest()
        {
            lock (anchorPointLockObject)
            {
                if (_anchorPointChangeRequestQueue.Count == 0)
                {
                    // An empty queue yields a fresh empty list, never null.
                    return new List<AnchorPointChangeRequest>();
                }

                // The copy lets the caller keep the list after the queue is cleared.
                var tmp = _anchorPointChangeRequestQueue.ToList();
                _anchorPointChangeRequestQueue.Clear();

                return tmp;
            }
        }
    }

    public class AnchorPointChangeRequest : PropertyBase
    {
        // enums ===========================================
        public enum Type { None, Add, Delete, Modify }


        // properties ======================================
        AnchorPointChangeRequest.Type _requestType;
        pcu.PCUPoint _targetPoint;
        pcu.PCUPoint _newPoint;

        public AnchorPointChangeRequest.Type RequestType
        {
            get { return _requestType; }
            set
            {
                // Assigning an equal value raises no notification; the same rule holds for all
                // three properties.
                if (_requestType != value)
                {
                    _requestType = value;
                    RaisePropertyChanged("RequestType");
                }
            }
        }

        public pcu.PCUPoint TargetPoint
        {
            get { return _targetPoint; }
            set
            {
                if (_targetPoint != value)
                {
                    _targetPoint = value;
                    RaisePropertyChanged("TargetPoint");
                }
            }
        }

        public pcu.PCUPoint NewPoint
        {
            get { return _newPoint; }
            set
            {
                if (_newPoint != value)
                {
                    _newPoint = value;
                    RaisePropertyChanged("NewPoint");
                }
            }
        }


        // constructor ========================================
        public AnchorPointChangeRequest(AnchorPointChangeRequest.Type type, pcu.PCUPoint target, pcu.PCUPoint newPoint)
        {
            // Goes through the setters, so each assignment can raise a notification.
            RequestType = type;
            TargetPoint = target;
            NewPoint = newPoint;
        }
    }

}
