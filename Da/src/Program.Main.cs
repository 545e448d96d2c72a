/*
 * Builds a WPF application and an Elmish program whose init, update and view are C# delegates,
 * then starts the loop once the main window has loaded. A subscription stores the loop's dispatch
 * function in a shared holder, and every dispatched message passes through app.Dispatcher.Invoke.
 */
using System;
using System.Windows;
using Elmish;
using Microsoft.FSharp.Core;

namespace Da
{
    using Update = Tuple<Program.Model, Microsoft.FSharp.Collections.FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>;

    public static partial class Program
    {
        /// <summary>
        /// The program's start: the WPF application, its main window, and the Elmish loop (init,
        /// update, dispatch marshalled to the WPF dispatcher); the window's View draws each model.
        /// </summary>
        [STAThread]
        public static int Main(string[] argv)
        {
            // Closing the main window ends app.Run, which ends Main with its exit code.
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            var window = new Views.MainWindow();
            // The holder goes to init before any dispatch function exists; the subscription below
            // fills it when the program starts.
            var dispatch = new DispatchHolder();
            var appCtx = new Types.ApplicationContext(Types.DatabaseMetadata.local);
            var program = ProgramModule.mkProgram(
                FSharpFunc<Unit, Update>.FromConverter(_ => init(appCtx, dispatch, app.Shutdown)),
                FuncConvert.FromFunc<Msg, Model, Update>(update),
                FuncConvert.FromFunc<Model, FSharpFunc<Msg, Unit>, Unit>((model, d) => { window.View(model, d); return null; }));
            // The subscription never sends messages itself; it only copies the loop's dispatch
            // into the holder for code outside the loop.
            program = ProgramModule.withSubscription(FSharpFunc<Model, Microsoft.FSharp.Collections.FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>>.FromConverter(
                _ => Cmd.ofSub(FSharpFunc<FSharpFunc<Msg, Unit>, Unit>.FromConverter(d => { dispatch.dispatch = d; return null; }))), program);
            // Invoke runs the inner dispatch synchronously on the UI thread, so update and View
            // run there even when a message comes from another thread.
            program = ProgramModule.withSyncDispatch(FSharpFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>.FromConverter(
                inner => FSharpFunc<Msg, Unit>.FromConverter(msg => { app.Dispatcher.Invoke(() => inner.Invoke(msg)); return null; })), program);
            // The loop starts on Loaded, not at construction.
            window.Loaded += (_, _) => ProgramModule.run(program);
            return app.Run(window);
        }
    }
}
