namespace Android.Content { public class Context { } }
