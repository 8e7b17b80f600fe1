// Stand-in for the TFS client object model and the server behind it: items, changesets, labels, branches and
// workspaces live in memory for the life of the process, one server per URL. Only what TFVCClient calls, and CreateWorkspace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Microsoft.TeamFoundation.Client
{
    public class TeamFoundationServer
    {
        private static Dictionary<string, VersionControlServer> servers = new Dictionary<string, VersionControlServer>();
        private VersionControlServer versionControl;
        private NetworkCredential credential;
        public bool HasAuthenticated { get; private set; }

        public TeamFoundationServer(string url, NetworkCredential credential)
        {
            lock (servers)
                if (!servers.TryGetValue(url, out versionControl))
                    servers[url] = versionControl = new VersionControlServer();
            this.credential = credential;
        }

        // Sign-in is not rebuilt: the credential's user is taken as it is.
        public void Authenticate()
        {
            versionControl.AuthenticatedUser = credential.UserName;
            HasAuthenticated = true;
        }

        public object GetService(Type serviceType) => serviceType == typeof(VersionControlServer) ? versionControl : null;
    }
}

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// The real RecursionType also has OneLevel, which this stub lacks, so only exact or full-depth
    /// matches exist here.
    /// </summary>
    public enum RecursionType { None, Full }
    public enum ItemType { Any, Folder, File }
    public enum LockLevel { None }
    public enum GetOptions { Overwrite }
    public enum LabelChildOption { None }
    [Flags] public enum ChangeType { Add = 2, Edit = 4, Delete = 32, Branch = 128 }
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
    public class ExceptionEventArgs : EventArgs { public Failure Failure; public Exception Exception; }
    public class Failure { public string Message; }
    public class LabelResult { }
    public class Item { public string ServerItem; public int ChangesetId; internal byte[] Content; }
    public class BranchRelative { public Item BranchFromItem, BranchToItem; }

    public class Changeset
    {
        public int ChangesetId;
        public string Committer, Comment;
        public DateTime CreationDate;
        internal Dictionary<string, byte[]> Changes = new Dictionary<string, byte[]>();
    }

    public class PendingChange
    {
        public ChangeType ChangeType;
        public string ServerItem, LocalItem;
        internal Item Source;
        internal BranchRelative Branch;
        public string ChangeTypeName => ChangeType.ToString().ToLower();
        public string FileName => ServerItem.Substring(ServerItem.LastIndexOf('/') + 1);
    }

    public class ItemSpec
    {
        public string Item;
        public RecursionType Recursion;
        public VersionSpec Version;
        public ItemSpec(string item, RecursionType recursion, VersionSpec version = null) { Item = item; Recursion = recursion; Version = version; }
    }

    public class GetRequest : ItemSpec
    {
        public GetRequest(string item, RecursionType recursion, VersionSpec version) : base(item, recursion, version) { }
    }

    public class LabelItemSpec : ItemSpec
    {
        /// <summary>
        /// The exclude flag is dropped here, whereas the real LabelItemSpec keeps it in its Exclude
        /// property.
        /// </summary>
        public LabelItemSpec(ItemSpec spec, VersionSpec version, bool exclude) : base(spec.Item, spec.Recursion, version) { }
    }

    // A version is a changeset number, Id; the items at it are those that changesets 1 to Id leave.
    public class VersionSpec
    {
        public static readonly VersionSpec Latest = new ChangesetVersionSpec(int.MaxValue);
        internal Func<VersionControlServer, int> Id = server => 0;
        internal Func<VersionControlServer, Dictionary<string, Item>> Items;

        protected VersionSpec()
        {
            Items = server =>
            {
                Dictionary<string, Item> items = new Dictionary<string, Item>();
                foreach (Changeset changeset in server.Changesets.Take(Id(server)))
                    foreach (KeyValuePair<string, byte[]> change in changeset.Changes)
                        if (change.Value == null)
                            items.Remove(change.Key);
                        else
                            items[change.Key] = new Item { ServerItem = change.Key, ChangesetId = changeset.ChangesetId, Content = change.Value };
                return items;
            };
        }
    }

    public class ChangesetVersionSpec : VersionSpec
    {
        public ChangesetVersionSpec(int changeset) { Id = server => changeset; }
    }

    public class DateVersionSpec : VersionSpec
    {
        public DateVersionSpec(DateTime date) { Id = server => server.Changesets.Count(c => c.CreationDate <= date); }
    }

    public class LabelVersionSpec : VersionSpec
    {
        public LabelVersionSpec(string label, string scope)
        {
            Items = server => server.QueryLabels(label, scope, null, true).First().Items.ToDictionary(i => i.ServerItem);
        }
    }

    public class VersionControlLabel
    {
        public string Name, OwnerName, Scope, Comment;
        public DateTime LastModifiedDate;
        public Item[] Items;

        public VersionControlLabel(VersionControlServer server, string name, string owner, string scope, string comment)
        {
            Name = name; OwnerName = owner; Scope = scope; Comment = comment;
        }
    }

    public class BranchHistoryTreeItem
    {
        public BranchHistoryTreeItem Parent;
        public List<BranchHistoryTreeItem> Children = new List<BranchHistoryTreeItem>();
        public BranchRelative Relative;
    }

    internal static class Paths
    {
        internal static bool Covers(this string path, string item, RecursionType recursion = RecursionType.Full, char separator = '/') =>
            path == item || recursion == RecursionType.Full && path.StartsWith(item.TrimEnd(separator) + separator);

        // A folder's changeset is the newest of the files below it.
        internal static Item ItemAt(this Dictionary<string, Item> items, string path) => new Item
        {
            ServerItem = path, ChangesetId = items.Values.Where(i => i.ServerItem.Covers(path)).Select(i => i.ChangesetId).DefaultIfEmpty().Max()
        };

        internal static bool Matches(this string value, string wanted) => string.IsNullOrEmpty(wanted) || wanted == value;
    }

    public class VersionControlServer
    {
        internal List<Changeset> Changesets = new List<Changeset>();
        internal List<BranchRelative> Branches = new List<BranchRelative>();
        private List<VersionControlLabel> labels = new List<VersionControlLabel>();
        private List<Workspace> workspaces = new List<Workspace>();
        public string AuthenticatedUser { get; internal set; }
        public event ExceptionEventHandler NonFatalError;

        // Server-side set-up, as `tf workspace /new` does on a real server.
        public Workspace CreateWorkspace(string name, string owner)
        {
            workspaces.Add(new Workspace(this, name, owner));
            return workspaces.Last();
        }

        /// <summary>
        /// A missing workspace makes First throw InvalidOperationException here, where the real
        /// client throws WorkspaceNotFoundException.
        /// </summary>
        public Workspace GetWorkspace(string name, string owner) => workspaces.First(w => w.Name == name && w.OwnerName == owner);
        public Workspace GetWorkspace(string localPath) => workspaces.First(w => w.GetServerItemForLocalItem(localPath) != null);

        public Workspace[] QueryWorkspaces(string name, string owner, string computer) =>
            workspaces.Where(w => w.Name.Matches(name) && w.OwnerName.Matches(owner) && Environment.MachineName.Matches(computer)).ToArray();

        /// <summary>
        /// Here version, deletionId, includeChanges and slotMode are ignored, while the real server
        /// uses each of them to shape the history it returns.
        /// </summary>
        public System.Collections.IEnumerable QueryHistory(string path, VersionSpec version, int deletionId, RecursionType recursion,
            string user, VersionSpec versionFrom, VersionSpec versionTo, int maxCount, bool includeChanges, bool slotMode) =>
            Changesets.Where(c => c.ChangesetId >= versionFrom.Id(this) && c.ChangesetId <= versionTo.Id(this) && c.Committer.Matches(user)
                && c.Changes.Keys.Any(k => k.Covers(path, recursion))).Reverse().Take(maxCount).ToArray();

        public bool ServerItemExists(string path, ItemType itemType) =>
            VersionSpec.Latest.Items(this).Keys.Any(k => k == path ? itemType != ItemType.Folder : itemType != ItemType.File && k.Covers(path));

        public LabelResult[] CreateLabel(VersionControlLabel label, LabelItemSpec[] itemSpecs, LabelChildOption option)
        {
            label.Items = itemSpecs.SelectMany(s => s.Version.Items(this).Values.Where(i => i.ServerItem.Covers(s.Item, s.Recursion))).ToArray();
            label.LastModifiedDate = DateTime.Now;
            if (string.IsNullOrEmpty(label.Scope))
                label.Scope = "$/" + itemSpecs[0].Item.Split('/')[1];
            DeleteLabel(label.Name, label.Scope);
            labels.Add(label);
            return new LabelResult[] { new LabelResult() };
        }

        /// <summary>
        /// includeItems is ignored, so labels always come back with their items, where the real
        /// call leaves the items out when it is false.
        /// </summary>
        public VersionControlLabel[] QueryLabels(string name, string scope, string owner, bool includeItems) =>
            labels.Where(l => l.Name.Matches(name) && (string.IsNullOrEmpty(scope) || l.Scope.Covers(scope)) && l.OwnerName.Matches(owner)).ToArray();

        public LabelResult[] DeleteLabel(string name, string scope)
        {
            labels.RemoveAll(l => l.Name == name && l.Scope == scope);
            return new LabelResult[] { new LabelResult() };
        }

        public BranchHistoryTreeItem[][] GetBranchHistory(ItemSpec[] itemSpecs, VersionSpec version) => itemSpecs.Select(s =>
        {
            string root = s.Item;
            for (BranchRelative up; (up = Branches.FirstOrDefault(b => b.BranchToItem.ServerItem == root)) != null; )
                root = up.BranchFromItem.ServerItem;
            return new BranchHistoryTreeItem[] { Grow(new BranchHistoryTreeItem { Relative = new BranchRelative { BranchToItem = version.Items(this).ItemAt(root) } }) };
        }).ToArray();

        private BranchHistoryTreeItem Grow(BranchHistoryTreeItem node)
        {
            foreach (BranchRelative branch in Branches.Where(b => b.BranchFromItem.ServerItem == node.Relative.BranchToItem.ServerItem))
                node.Children.Add(Grow(new BranchHistoryTreeItem { Parent = node, Relative = branch }));
            return node;
        }

        internal int Fail(string message)
        {
            NonFatalError?.Invoke(this, new ExceptionEventArgs { Failure = new Failure { Message = message } });
            return 0;
        }
    }

    public class Workspace
    {
        private static char separator = Path.DirectorySeparatorChar;
        private VersionControlServer server;
        private Dictionary<string, string> mappings = new Dictionary<string, string>();
        private List<PendingChange> pending = new List<PendingChange>();
        public string Name { get; private set; }
        public string OwnerName { get; private set; }

        internal Workspace(VersionControlServer server, string name, string owner)
        {
            this.server = server; Name = name; OwnerName = owner;
        }

        public void Map(string serverPath, string localPath) => mappings[serverPath.TrimEnd('/')] = Path.GetFullPath(localPath).TrimEnd(separator);

        public string GetServerItemForLocalItem(string localItem) => mappings.Where(m => Path.GetFullPath(localItem).Covers(m.Value, RecursionType.Full, separator))
            .Select(m => m.Key + Path.GetFullPath(localItem).Substring(m.Value.Length).Replace(separator, '/')).FirstOrDefault();

        private string LocalItem(string serverItem) => mappings.Where(m => serverItem.Covers(m.Key))
            .Select(m => m.Value + serverItem.Substring(m.Key.Length).Replace('/', separator)).FirstOrDefault();

        private string ServerItem(string path) => path.StartsWith("$/") ? path : GetServerItemForLocalItem(path);

        public void Get() => mappings.Keys.ToList().ForEach(serverPath => Get(new GetRequest(serverPath, RecursionType.Full, VersionSpec.Latest), GetOptions.Overwrite));

        /// <summary>
        /// This stub returns nothing and ignores options, writing over local files every time,
        /// where the real Get returns a GetStatus and follows the GetOptions given.
        /// </summary>
        public void Get(GetRequest request, GetOptions options)
        {
            Dictionary<string, Item> items = request.Version.Items(server);
            string root = ServerItem(request.Item);
            foreach (string serverItem in server.Changesets.SelectMany(c => c.Changes.Keys).Distinct())
                if (LocalItem(serverItem) != null && serverItem.Covers(root, request.Recursion))
                    if (items.ContainsKey(serverItem))
                        Write(LocalItem(serverItem), items[serverItem].Content);
                    else if (File.Exists(LocalItem(serverItem)))
                        File.Delete(LocalItem(serverItem));
        }

        private static void Write(string local, byte[] content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, content);
        }

        private int Pend(ChangeType changeType, string serverItem, Item source = null, BranchRelative branch = null)
        {
            pending.Add(new PendingChange { ChangeType = changeType, ServerItem = serverItem, LocalItem = LocalItem(serverItem), Source = source, Branch = branch });
            return 1;
        }

        public int PendAdd(string path) => PendAdd(path, false);
        public int PendAdd(string[] paths) => paths.Sum(PendAdd);

        public int PendAdd(string path, bool recursive) =>
            (recursive && Directory.Exists(path) ? Directory.GetFiles(path, "*", SearchOption.AllDirectories) : new string[] { path })
                .Select(file => new { file, serverItem = GetServerItemForLocalItem(file) })
                .Sum(f => f.serverItem == null ? server.Fail(f.file + " is not mapped") : Pend(ChangeType.Add, f.serverItem));

        public int PendEdit(string path) => PendExisting(ChangeType.Edit, path);
        public int PendEdit(string[] paths) => paths.Sum(PendEdit);
        public int PendDelete(string path) => PendExisting(ChangeType.Delete, path);
        public int PendDelete(string[] paths) => paths.Sum(PendDelete);

        private int PendExisting(ChangeType changeType, string path)
        {
            string serverItem = ServerItem(path);
            if (serverItem == null || !server.ServerItemExists(serverItem, ItemType.File))
                return server.Fail(path + " is not on the server");
            if (changeType == ChangeType.Delete && File.Exists(LocalItem(serverItem)))
                File.Delete(LocalItem(serverItem));
            return Pend(changeType, serverItem);
        }

        public int PendBranch(string sourcePath, string targetPath, VersionSpec version, LockLevel lockLevel, bool updateDisk)
        {
            string source = ServerItem(sourcePath), target = ServerItem(targetPath);
            if (source == null || target == null || LocalItem(target) == null)
                return server.Fail(targetPath + " is not mapped");
            Dictionary<string, Item> items = version.Items(server);
            BranchRelative branch = new BranchRelative { BranchFromItem = items.ItemAt(source), BranchToItem = new Item { ServerItem = target } };
            foreach (Item item in items.Values.Where(i => i.ServerItem.Covers(source)))
            {
                Pend(ChangeType.Branch, target + item.ServerItem.Substring(source.Length), item, branch);
                if (updateDisk)
                    Write(pending.Last().LocalItem, item.Content);
            }
            return pending.Count(c => c.Branch == branch);
        }

        private Predicate<PendingChange> At(string path, RecursionType recursion)
        {
            string serverItem = ServerItem(path);
            return c => c.ServerItem.Covers(serverItem, recursion);
        }

        public int Undo(string path) => pending.RemoveAll(At(path, RecursionType.Full));
        public PendingChange[] GetPendingChanges() => pending.ToArray();
        public PendingChange[] GetPendingChanges(string item, RecursionType recursion) => pending.FindAll(At(item, recursion)).ToArray();

        public int CheckIn(PendingChange[] changes, string comment)
        {
            Changeset changeset = new Changeset { ChangesetId = server.Changesets.Count + 1, Committer = server.AuthenticatedUser, Comment = comment, CreationDate = DateTime.Now };
            foreach (PendingChange change in changes)
            {
                changeset.Changes[change.ServerItem] = change.ChangeType == ChangeType.Delete ? null : change.Source?.Content ?? File.ReadAllBytes(change.LocalItem);
                // A branch is recorded for the file, and once for what PendBranch was given.
                foreach (BranchRelative branch in new BranchRelative[] { change.Branch, new BranchRelative { BranchFromItem = change.Source, BranchToItem = new Item { ServerItem = change.ServerItem } } })
                    if (change.Branch != null && !server.Branches.Any(b => b.BranchToItem.ServerItem == branch.BranchToItem.ServerItem))
                    {
                        branch.BranchToItem.ChangesetId = changeset.ChangesetId;
                        server.Branches.Add(branch);
                    }
                pending.Remove(change);
            }
            server.Changesets.Add(changeset);
            return changeset.ChangesetId;
        }
    }
}
