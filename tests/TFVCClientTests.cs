using System;
using System.IO;
using Interop.TFSVCClient;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Xunit;

// Each test has its own stand-in server and folder; workspace "ws" of alice, made server-side, maps $/Proj to the folder.
public class TFVCClientTests
{
    /// <summary>
    /// Counts calls so Connects can check that the sign-in hook fired exactly once.
    /// </summary>
    class AuthCalls : EventClass { public int Count; public void Call() { Count++; } }

    readonly string url = "http://localhost/tfs/" + Guid.NewGuid(), dir = Temp();
    readonly TFVersionControlServer vcs;
    readonly TFWorkspace ws;

    public TFVCClientTests()
    {
        TFServer server = new TFServer();
        server.Authenticate(url, "alice", "secret");
        vcs = server.GetVersionControlServer();
        ws = CreateWorkspace("ws", dir);
    }

    static string Temp() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    TFWorkspace CreateWorkspace(string name, string local)
    {
        ((VersionControlServer)new TeamFoundationServer(url, null).GetService(typeof(VersionControlServer))).CreateWorkspace(name, "alice");
        TFWorkspace workspace = vcs.GetWorkspace(name, "alice");
        workspace.Map("$/Proj", local);
        return workspace;
    }

    string Write(string name, string text)
    {
        string path = Path.Combine(dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    int CheckInAll() => ws.CheckIn(ws.GetPendingChanges(), "comment");

    [Fact]
    public void Connects()
    {
        AuthCalls calls = new AuthCalls();
        TFServer server = new TFServer { OnAuth = calls };
        Assert.True(server.Authenticate(url, "bob", "pw"));
        Assert.Equal(1, calls.Count);
        Assert.True(server.HasAuthenticated());
        Assert.Equal("bob", server.GetVersionControlServer().AuthenticatedUser());
    }

    [Fact]
    public void FindsWorkspaces()
    {
        CreateWorkspace("ws2", Temp());
        Assert.Equal(2, vcs.QueryWorkspaces("alice").Count());
        Assert.Equal("ws2", vcs.QueryWorkspaces("alice").Get(1).Name());
        TFWorkspace byPath = vcs.GetWorkspaceByPath(Path.Combine(dir, "sub"));
        Assert.Equal("ws", byPath.Name());
        Assert.Equal("alice", byPath.OwnerName());
        Assert.Equal("$/Proj/sub/a.txt", ws.GetServerItemForLocalItem(Path.Combine(dir, "sub", "a.txt")));
    }

    [Fact]
    public void PendsAndChecksIn()
    {
        string a = Write("a.txt", "a"), c = Write("d/e/c.txt", "c"), x = Write("x.txt", "x"), y = Write("y.txt", "y");
        Write("d/b.txt", "b");
        Assert.Equal(1, ws.PendAdd(a));
        // Recursion over d finds d/b.txt and d/e/c.txt, hence 2.
        Assert.Equal(2, ws.PendAddRecursive(Path.Combine(dir, "d")));
        Assert.Equal(2, ws.PendAdd(new string[] { x, y }));
        TFPendingChange first = ws.GetPendingChanges().Get(0);
        Assert.Equal(TFChangeType.Add, first.ChangeType());
        Assert.Equal("add", first.ChangeTypeName());
        Assert.Equal("a.txt", first.FileName());
        Assert.Equal(2, ws.GetPendingChanges(Path.Combine(dir, "d")).Count());
        // The first check-in on a fresh server is changeset 1.
        Assert.Equal(1, CheckInAll());

        // Edits of a.txt and b.txt plus c.txt make 3; undoing under d then drops the b and c
        // edits, hence 2.
        Assert.Equal(3, ws.PendEdit(new string[] { a, "$/Proj/d/b.txt" }) + ws.PendEdit(c));
        Assert.Equal(2, ws.Undo(Path.Combine(dir, "d")));
        Assert.True(vcs.ServerItemExists("$/Proj/x.txt"));
        Assert.Equal(2, ws.PendDelete("$/Proj/x.txt") + ws.PendDelete(new string[] { y }));
        // Changeset 2 holds the edit of a.txt and the deletes of x and y; a delete is stored as
        // null content, which removes x from the latest items.
        Assert.Equal(2, CheckInAll());
        Assert.False(vcs.ServerItemExists("$/Proj/x.txt"));
    }

    [Fact]
    public void WalksHistoryNewestFirst()
    {
        ws.PendAdd(Write("a.txt", "1"));
        CheckInAll();
        ws.PendEdit("$/Proj/a.txt");
        CheckInAll();
        TFChangesets history = vcs.QueryHistory("$/Proj/a.txt");
        Assert.True(history.MoveNext());
        Assert.Equal("alice", history.Current().Author());
        Assert.True(history.MoveNext());
        Assert.Equal(1, history.Current().Revision());
        Assert.False(history.MoveNext());
        history.Reset();
        Assert.True(history.MoveNext());
        Assert.Equal(2, history.Current().Revision());
    }

    [Fact]
    public void GetsLatestDatedAndLabeledFiles()
    {
        string a = Write("a.txt", "v1"), local = Temp();
        ws.PendAdd(a);
        CheckInAll();
        vcs.CreateLabel("$/Proj", "L1");
        // dated falls after changeset 1 and before changeset 2, so a get at that date resolves to
        // version 1.
        DateTime dated = DateTime.Now;
        File.WriteAllText(a, "v2");
        ws.PendEdit(a);
        ws.PendAdd(Write("b.txt", "b"));
        CheckInAll();

        TFWorkspace second = CreateWorkspace("ws2", local);
        string gotA = Path.Combine(local, "a.txt"), gotB = Path.Combine(local, "b.txt");
        Assert.True(second.Get());
        Assert.Equal("v2", File.ReadAllText(gotA));
        second.GetDated("$/Proj", dated);
        Assert.Equal("v1", File.ReadAllText(gotA));
        Assert.False(File.Exists(gotB));
        second.GetSpecial(local);
        Assert.Equal("b", File.ReadAllText(gotB));
        // The label was taken right after changeset 1, so it holds a.txt at v1.
        second.GetLabeled("$/Proj", "L1", "$/Proj");
        Assert.Equal("v1", File.ReadAllText(gotA));
    }

    [Fact]
    public void LabelsHoldEachItemsChangeset()
    {
        ws.PendAdd(Write("a.txt", "a"));
        CheckInAll();
        ws.PendAdd(Write("b.txt", "b"));
        CheckInAll();
        vcs.CreateLabel("$/Proj", "L1");
        TFLabel label = vcs.QueryLabels("$/Proj").Get(0);
        Assert.Equal("L1", label.Name());
        // The label was made at latest, so each item keeps the changeset that last wrote it: a.txt
        // in 1 and b.txt in 2, while an item outside the label gives 0.
        Assert.Equal(1, label.RequestChangesetID("$/Proj/a.txt"));
        Assert.Equal(2, label.RequestChangesetID("$/Proj/b.txt"));
        Assert.Equal(0, label.RequestChangesetID("$/Proj/c.txt"));
        vcs.RemoveLabel("$/Proj", "L1");
        Assert.Equal(0, vcs.QueryLabels("$/Proj").Count());
    }

    [Fact]
    public void BuildsTheBranchTree()
    {
        ws.PendAdd(Write("Main/a.txt", "a"));
        CheckInAll();
        // Main holds one file, so one branch change is pended; its check-in is changeset 2, and
        // the label L1 then covers Main at that state.
        Assert.Equal(1, ws.PendBranch("$/Proj/Main", "$/Proj/Dev"));
        CheckInAll();
        vcs.CreateLabel("$/Proj/Main", "L1");
        // Branching from the label into Rel with disk update writes Rel/a.txt before check-in;
        // that check-in becomes changeset 3.
        Assert.Equal(1, ws.PendBranchLabel("$/Proj/Main", Path.Combine(dir, "Rel"), "L1", "$/Proj", true));
        Assert.Equal("a", File.ReadAllText(Path.Combine(dir, "Rel", "a.txt")));
        CheckInAll();

        TFBranchTreeItems tree = vcs.GetBranchTree("$/Proj/Dev/a.txt");
        Assert.Null(tree.Get(0).Parent());
        Assert.Equal("$/Proj/Main/a.txt", tree.Get(0).ToItem().ServerItem());
        Assert.Equal(2, tree.Get(0).Children().Count());
        TFBranchTreeItem dev = tree.Get(0).Children().Get(0);
        Assert.Equal(1, dev.FromItem().ChangesetId());
        Assert.Equal("$/Proj/Dev/a.txt", dev.ToItem().ServerItem());
        Assert.Equal(2, dev.ToItem().ChangesetId());
        Assert.Equal("$/Proj/Main/a.txt", dev.Parent().ToItem().ServerItem());
        // From the Main folder the children are the folder branches Dev and Rel, in check-in
        // order.
        TFBranchTreeItem rel = vcs.GetBranchTree("$/Proj/Main").Get(0).Children().Get(1);
        Assert.Equal("$/Proj/Rel", rel.ToItem().ServerItem());
        Assert.Equal(3, rel.ToItem().ChangesetId());
    }

    [Fact]
    public void NonFatalErrorsReachTheCaller()
    {
        Assert.Contains("$/Proj/missing.txt", Assert.Throws<Exception>(() => ws.PendEdit("$/Proj/missing.txt")).Message);
        Assert.Throws<Exception>(() => ws.PendAdd(Path.Combine(Temp(), "outside.txt")));
        // A failed pend leaves the pending list empty.
        Assert.Equal(0, ws.GetPendingChanges().Count());
    }
}
