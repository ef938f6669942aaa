/*
 * Stand-in for the engine's native UnitySendMessage entry point, through which native plugins
 * (here ngserv) send a string to a method of a named GameObject. The engine stand-in registers
 * a callback with UnitySendMessage_SetCallback (DllImport "UnitySendMessage") and copies and
 * queues the three strings itself. Without a callback the message is printed to stdout, with
 * control characters written as \xNN.
 */
#include <stdio.h>

typedef void (*UnitySendMessageCallback)(const char *obj, const char *method, const char *msg);

static UnitySendMessageCallback callback;

void UnitySendMessage_SetCallback(UnitySendMessageCallback cb)
{
	callback = cb;
}

void UnitySendMessage(const char *obj, const char *method, const char *msg)
{
	const unsigned char *c;

	if (callback) {
		callback(obj, method, msg);
		return;
	}
	printf("UnitySendMessage %s.%s(\"", obj, method);
	for (c = (const unsigned char *)msg; *c; c++) {
		if (*c < 0x20)
			printf("\\x%02x", *c);
		else
			putchar(*c);
	}
	printf("\")\n");
	fflush(stdout);
}
